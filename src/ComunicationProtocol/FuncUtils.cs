/*
 * Static helpers: integer parsing that falls back to zero, lookup of the host's first IPv4
 * address, Base64 decoding that yields null on bad input, and reflection-based copying of
 * same-named public properties between objects.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using NLog;


namespace ComunicationProtocol {
    public class FuncUtils {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A missing key throws KeyNotFoundException from the dictionary indexer before any parsing
        /// starts.
        /// </summary>
        public static int parse(Dictionary<String, String> commandLeft, String name) {
            return parse(commandLeft[name]);
        }

        /// <summary>
        /// Null or empty text gives 0, and so does text that fails to parse, after the error is
        /// logged; an out-of-range number such as "3000000000" raises OverflowException, which is
        /// not caught here.
        /// </summary>
        public static int parse(String toParse) {
            if (toParse == null || toParse.Length == 0) {
                return 0;
            }
            try {
                return Int32.Parse(toParse);
            } catch (FormatException e) {
                logger.Error(e, " parse=" + toParse);
            }
            return 0;
        }

        public static string GetLocalIPAddress() {
            // Returns the first InterNetwork (IPv4) address listed for this host name and skips
            // IPv6 entries; if there is none, the empty string is returned.
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList) {
                if (ip.AddressFamily == AddressFamily.InterNetwork) {
                    return ip.ToString();
                }
            }
            return "";
        }


        public static Byte[] ToBinary(String template) {
            byte[] stringAsBytes = null;
            if (!(template is null)) {
                try {
                    // Null input and malformed Base64 both leave the result null, so callers must
                    // check for null rather than for an empty array.
                    stringAsBytes = Convert.FromBase64String(template);
                } catch (FormatException) {
                }
            }
            return stringAsBytes;
        }


        /// <summary>
        /// Copies each public property whose name matches, whose destination can be written and whose
        /// destination type accepts the source type. Other destination properties are left untouched.
        /// </summary>
        public static void CopyProperties(object objSource, object objDestination) {
            // If you need private members, set BindingFlags parameter.
            var destProperties = objDestination.GetType().GetProperties();

            foreach (var sourceProperty in objSource.GetType().GetProperties()) {
                foreach (var destProperty in destProperties) {
                    if (destProperty.Name == sourceProperty.Name && destProperty.CanWrite &&
                        destProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType)) {
                        destProperty.SetValue(objDestination, sourceProperty.GetValue(objSource, new object[] { }), new object[] { });

                        // Stops at the first matching destination property and moves on to the
                        // next source property.
                        break;
                    }
                }
            }
        }
    }
}
