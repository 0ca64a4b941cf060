/*
 * Turns a command line into a numeric code from Command plus a table of name=value fields. The
 * static constructor calls init, which maps prefix text to codes ignoring case. Str2Command takes
 * the first prefix that starts the input, cuts it off and hands the rest to parseLeft. The rest is
 * split on tabs, or on commas for the table-query and SET OPTIONS prefixes, and each piece goes
 * through parseNameValueLines into a case-insensitive dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ComunicationProtocol
{
    public static class CommandsMap
    {
        /// <summary>
        /// getCommand returns this value; init resets it to 1, and nothing else here changes it.
        /// </summary>
        static int command = 1;
        /// <summary>
        /// Maps prefix text to a command code, ignoring case; init replaces the whole map.
        /// </summary>
        static Dictionary<string, int> inverseStateMap;
        /// <summary>
        /// The trailing space keeps "SET OPTIONS " from matching this prefix.
        /// </summary>
        static string SET_OPTION = "SET OPTION ";
        static string CLEAR_PHOTO = "CLEAR PHOTO";
        static string CLEAR_DATA = "CLEAR DATA";
        static string CLEAR_LOG = "CLEAR LOG";
        static string REBOOT = "REBOOT";
        static string CHECK = "CHECK";
        static string INFO = "INFO";
        static string DATA_QUERY_USERINFO = "DATA QUERY USERINFO";
        static string DATA_DELETE_USERINFO = "DATA DELETE USERINFO";
        static string DATA_DELETE_USER = "DATA DELETE user ";
        static string DATA_DEL_USER = "DATA DEL_USER";
        static string DATA_UPDATE_USERINFO = "DATA UPDATE USERINFO";
        static string DATA_USER = "DATA USER";
        static string DATA_UPDATE_FINGERTMP = "DATA UPDATE FINGERTMP";
        static string DATA_FP = "DATA FP";

        static string INSERT = "INSERT";
        static string DELETE = "DELETE";

        static string DATA_UPDATE_USER = "DATA UPDATE user ";
        static string DATA_UPDATE_EXTUSER = "DATA UPDATE extuser ";
        static string DATA_UPDATE_USERPIC = "DATA UPDATE userpic ";
        static string DATA_UPDATE_BIOPHOTO = "DATA UPDATE biophoto ";
        static string DATA_UPDATE_USERAUTH = "DATA UPDATE userauthorize ";
        static string DATA_UPDATE_BIODATA = "DATA UPDATE biodata ";

        static string DATA_QUERY_TABLE = "DATA QUERY tablename=";

        static string SET_OPTIONS = "SET OPTIONS ";

        static CommandsMap()
        {

            init();
        }

        internal static void init()
        {
            // The map is filled in a local and assigned only at the end, so Str2Command never sees
            // a half-built map, and a second init call swaps in a fresh one.
            command = 1;
            Dictionary<string, int> tmpInverseStateMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            addCommand(tmpInverseStateMap, Command.DATA_FP, DATA_FP);
            addCommand(tmpInverseStateMap, Command.DATA_FP, DATA_UPDATE_FINGERTMP);

            addCommand(tmpInverseStateMap, Command.DATA_USER, DATA_USER);
            addCommand(tmpInverseStateMap, Command.DATA_USER, DATA_UPDATE_USERINFO);

            addCommand(tmpInverseStateMap, Command.DEL_USER, DATA_DEL_USER);
            addCommand(tmpInverseStateMap, Command.DEL_USER, DATA_DELETE_USERINFO);
            addCommand(tmpInverseStateMap, Command.DEL_USER, DATA_DELETE_USER);

            addCommand(tmpInverseStateMap, Command.QUERY_USER, DATA_QUERY_USERINFO);


            addCommand(tmpInverseStateMap, Command.CLEAR_LOG, CLEAR_LOG);
            addCommand(tmpInverseStateMap, Command.CLEAR_DATA, CLEAR_DATA);
            addCommand(tmpInverseStateMap, Command.CLEAR_PHOTO, CLEAR_PHOTO);


            addCommand(tmpInverseStateMap, Command.SET_OPTION, SET_OPTION);

            addCommand(tmpInverseStateMap, Command.INSERT, INSERT);
            addCommand(tmpInverseStateMap, Command.DELETE, DELETE);

            addCommand(tmpInverseStateMap, Command.DATA_USER, DATA_UPDATE_USER);
            addCommand(tmpInverseStateMap, Command.DATA_USER, DATA_UPDATE_USERPIC);
            addCommand(tmpInverseStateMap, Command.DATA_USER, DATA_UPDATE_EXTUSER);

            addCommand(tmpInverseStateMap, Command.DATA_UPDATE_BIOPHOTO, DATA_UPDATE_BIOPHOTO);

            addCommand(tmpInverseStateMap, Command.DATA_QUERY_TABLE, DATA_QUERY_TABLE);

            addCommand(tmpInverseStateMap, Command.DATA_UPDATE_USERAUTH, DATA_UPDATE_USERAUTH);

            addCommand(tmpInverseStateMap, Command.DATA_FP, DATA_UPDATE_BIODATA);

            addCommand(tmpInverseStateMap, Command.SET_OPTIONS, SET_OPTIONS);

            addCommand(tmpInverseStateMap, Command.INFO, INFO);
            addCommand(tmpInverseStateMap, Command.CHECK, CHECK);
            addCommand(tmpInverseStateMap, Command.REBOOT, REBOOT);
            inverseStateMap = tmpInverseStateMap;
        }

        static void addCommand(Dictionary<string, int> tmpInverseStateMap, int command, string strCommand)
        {
            // Add throws ArgumentException on a key already present (ignoring case), so no two
            // prefixes may differ only in case; several prefixes may still share one code.
            tmpInverseStateMap.Add(strCommand, command);

        }

        public static int getCommand()
        {
            return command;
        }



        public static ExecuteCommand Str2Command(string str)
        {
            if (str == null)
            {
                return null;
            }


            // Keys are tried in the dictionary's enumeration order, and the first that prefixes
            // the input wins; for example "DATA UPDATE userpic x" does not start with "DATA UPDATE
            // user ", because the trailing space must match too.
            foreach (var inverseState in inverseStateMap.Keys)
            {
                if (str.StartsWith(inverseState, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the table-query and SET OPTIONS prefixes take this path, and their
                    // fields are separated by commas.
                    if (inverseState.Contains("=") || inverseState.Contains(SET_OPTIONS))
                    {
                        // The key's text after its last space goes back in front of the rest, so
                        // "DATA QUERY tablename=user,fielddesc=*" becomes
                        // "tablename=user,fielddesc=*". For "SET OPTIONS " that space is the final
                        // character, so nothing is added.
                        int behind = inverseState.LastIndexOf(' ');
                        if (behind != -1)
                        {
                            // Only the leading prefix is cut, whatever its case; the same text
                            // inside the data stays.
                            return parseLeft(inverseState.Substring(behind + 1) + str.Substring(inverseState.Length), inverseStateMap[inverseState], ",");
                        }
                    }
                    // Other prefixes use tab-separated fields, so "DATA UPDATE user PIN=1", a tab,
                    // then "Name=A" gives PIN=1 and Name=A.
                    return parseLeft(str.Substring(inverseState.Length), inverseStateMap[inverseState]);
                }
            }
            // No prefix matched, so this returns UNKNOWN with no data, whereas a null input gets
            // null.
            return new ExecuteCommand(null, Command.UNKNOWN);
        }


        private static ExecuteCommand parseLeft(string left, int commandsMap, string separator = "\t")
        {

            // An exact prefix match gives null data; the check comes before Trim, so a rest of
            // only whitespace yields an empty dictionary instead.
            if (left.Length == 0)
            {
                return new ExecuteCommand(null, commandsMap);
            }
            left = left.Trim();
            return new ExecuteCommand(parseNameValue(left, separator), commandsMap);
        }

        private static Dictionary<string, string> parseNameValue(string data, string separator = "\t")
        {
            return parseNameValueWSeparator(data, separator);
        }


        public static Dictionary<string, string> parseNameValueWSeparator(string data, string separator)
        {
            // Each character of separator is a split point on its own, and empty pieces are kept
            // for extractNameValue to skip.
            string[] kvPairs = data.Split(separator.ToCharArray());
            return parseNameValueLines(kvPairs);
        }

        public static Dictionary<string, string> parseNameValueLines(string[] kvPairs)
        {
            // Keys are compared ignoring case, and a field name seen twice makes Add throw.
            Dictionary<string, string> tableData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (String kvPair in kvPairs)
            {
                // These three keys are stored under the spelling in Command, with everything after
                // the first '=' as the value; "TMP=" is Command.TMP.Length + 1 = 4 characters.
                if (kvPair.StartsWith("TMP=", StringComparison.OrdinalIgnoreCase))
                {
                    string value = kvPair.Substring(Command.TMP.Length + 1);
                    tableData.Add(Command.TMP, value);

                }
                else if (kvPair.StartsWith("content=", StringComparison.OrdinalIgnoreCase))
                {
                    string value = kvPair.Substring(Command.CONTENT.Length + 1);
                    tableData.Add(Command.CONTENT, value);

                }
                else if (kvPair.StartsWith("rule_parameters=", StringComparison.OrdinalIgnoreCase))
                {
                    string value = kvPair.Substring(Command.RULE_PARAMETERS.Length + 1);
                    tableData.Add(Command.RULE_PARAMETERS, value);

                }
                else
                {
                    extractNameValue(tableData, kvPair);
                }
            }
            return tableData;
        }

        /// <summary>
        /// Blank pairs are skipped. Otherwise the text before the first '=' is the key and the rest
        /// is the value, so "a=b=c" stores "b=c". With no '=', the whole pair becomes a key with an
        /// empty value.
        /// </summary>
        private static void extractNameValue(Dictionary<string, string> tableData, string kvPair)
        {
            if (kvPair.Trim().Length == 0)
            {
                return;
            }
            string[] kv = kvPair.Split(new[] { '=' }, 2);
            string key = "", val = "";
            if (kv.Length >= 1)
            {
                key = kv[0];
            }
            if (kv.Length >= 2)
            {
                val = kv[1];
            }
            // The key is not trimmed, so " PIN=1" stores the key " PIN".
            tableData.Add(key, val);

        }
    }

}
