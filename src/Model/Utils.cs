/*
 * Helpers that hash text to hex, compare dotted version strings, log, and generate a random
 * MAC-style address. IsVersionLater decides which upgrade blocks MainDbModel.CreateModel runs, and
 * GetMd5 fills FingerPrint.templateMD5. The hash wrappers create and dispose their algorithm on
 * each call and share GetHexHash for the encoding.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using NLog;
using System.Security.Cryptography;


namespace Model
{
    public class Utils
    {

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns 32 lower-case hex characters, or null for null or blank text.
        /// </summary>
        public static string GetMd5(string text)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                return GetHexHash(md5Hash, text);
            }
        }


        /// <summary>
        /// Returns 40 lower-case hex characters, or null for null or blank text.
        /// </summary>
        public static string GetSha1(string text)
        {
            using (HashAlgorithm sha1Hash = SHA1.Create())
            {
                return GetHexHash(sha1Hash, text);
            }
        }



        /// <summary>
        /// Hashes the UTF-8 bytes and writes each byte as two lower-case hex digits; null, empty or
        /// all-whitespace input returns null instead of a hash.
        /// </summary>
        public static string GetHexHash(HashAlgorithm hashAlgorithm, string input)
        {
            if (input == null || input.Trim().Length == 0)
            {
                return null;
            }

            byte[] data = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }



        public static bool IsVersionLater(string v1, string v2)
        {
            // Returns true if v1 is later than v2
            if (v1.Equals(v2))
            {
                return false;
            }

            string[] v1s = v1.Split('.');
            string[] v2s = v2.Split('.');


            int maxSubVersions = Math.Max(v1s.Length, v2s.Length);
            int[] s1 = new int[maxSubVersions];
            int[] s2 = new int[maxSubVersions];
            Array.Clear(s1, 0, maxSubVersions);
            Array.Clear(s2, 0,  maxSubVersions);

            int i = 0;
            foreach (string v in v1s)
            {
                if (!int.TryParse(v, out s1[i]))
                {
                    // -999 marks a part that the comparison below skips.
                    s1[i] = -999;
                }
                i++;
            }
            i = 0;
            foreach (string v in v2s)
            {
                if (!int.TryParse(v, out s2[i]))
                {
                    s2[i] = -999;
                }
                i++;
            }

            for (int k = 0; k < maxSubVersions; k++)
            {
                if (s1[k] != -999 && s2[k] != -999)
                {
                    if (s1[k] < s2[k])
                    {
                        return false;
                    }
                    if (s1[k] > s2[k])
                    {
                        return true;
                    }
                }
            }
            // Different strings with no deciding part count as later, so "1.8" against "1.8.0"
            // returns true.
            return true;
        }


        /// <summary>
        /// Writes an Info entry to this class's logger.
        /// </summary>
        public static void logInfo(String msg)
        {
            logger.Info(msg);
        }


        /// <summary>
        /// Builds 12 upper-case hex characters, with no separators, from six random bytes.
        /// </summary>
        public static string GenerateMACAddress()
        {
            StringBuilder macAddress = new StringBuilder();
            Random random = new Random();

            int fixedInt;
            byte fixedByte;

            // Primer Byte des MAC-Addresse 
            for (int i = 0; i < 6; i++)
                if (i == 0)
                {
                    // The upper bound of Next is exclusive, so each byte is 0 to 254. The first
                    // byte then has bit 6 set and bit 7 cleared, which puts it in 0x40 to 0x7F;
                    // for example, 0xC3 becomes 0x43.
                    fixedInt = (random.Next(0, 255));
                    fixedByte = Convert.ToByte(fixedInt);
                    fixedByte = setBit(fixedByte, 6);
                    fixedByte = unsetBit(fixedByte, 7);
                    macAddress.Append(fixedByte.ToString("X2"));
                }

                else
                {
                    fixedInt = (random.Next(0, 255));
                    macAddress.Append(fixedInt.ToString("X2"));
                }
            return macAddress.ToString().ToUpper();
        }

        /// <summary> 
        /// Ein Bit im Byte B an der Stelle BitNumber setzen. 
        /// </summary> 
        /// <param name="b">Das Byte, indem das Bit gesetzt werden soll</param> 
        /// <param name="BitNumber">Die Stelle des Bits, die gesetzt werden soll</param> 
        /// <returns>Das Byte mit dem gesetzten Bit an der Stelle BitNumber</returns> 
        private static byte setBit(byte b, int BitNumber)
        {
            // Example: b 0x03 with BitNumber 6 gives 0x43.
            if (BitNumber < 8 && BitNumber > -1)
                return (Byte)(b | (byte)(1 << BitNumber));

            throw new InvalidOperationException("Der Wert für BitNumber " + BitNumber.ToString() +
                " war nicht im zulässigen Bereich! (BitNumber = (min)0 - (max)7)");
        }

        /// <summary> 
        /// Ein Bit im Byte B an der Stelle BitNumber löschen. 
        /// </summary> 
        /// <param name="b">Das Byte, indem das Bit gelöscht werden soll</param> 
        /// <param name="BitNumber">Die Stelle des Bits, die gelöscht werden soll</param> 
        /// <returns>Das Byte mit dem gelöschten Bit an der Stelle BitNumber</returns> 
        private static byte unsetBit(byte b, int BitNumber)
        {
            // Example: b 0xC3 with BitNumber 7 gives 0x43.
            if (BitNumber < 8 && BitNumber > -1)
                return (Byte)(b & ~(1 << BitNumber));

            throw new InvalidOperationException("Der Wert für BitNumber " + BitNumber.ToString() +
                " war nicht im zulässigen Bereich! (BitNumber = (min)0 - (max)7)");
        }
    }
}
