/*
 * Loop that keeps the first stored device in sync with a server through the /iclock/ HTTPS
 * endpoints. Run logs in and sends device info when infoSuccess is false, then polls getrequest
 * for commands. It runs each command through DeviceFacade and posts the results to devicecmd until
 * no command is left. It then pushes unsent persons, fingerprints and attendance records and
 * sleeps. State is shared through static fields such as the cached local IP and the infoSuccess
 * flag.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

using System.Collections.Generic;
using System.Threading;

using SynchronizationProtocol;
using NLog;
using Model;

namespace ComunicationProtocol {
    public class SyncDeviceThread {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static String LOCALIPADDR = null;
        /// <summary>
        /// Switches the loop between a sync pass and a sleep; it is volatile so that a change made
        /// from another thread, such as through Start, is seen by the loop.
        /// </summary>
        volatile bool running = true;

        /// <summary>
        /// Two minutes in milliseconds (2 × 60 × 1000 = 120000), the pause after a finished pass;
        /// timeErrorSleepThread is the same pause after a failed pass.
        /// </summary>
        internal static int timeSleepThread = 2 * 60 * 1000;
        public static String timeZone = "-5";
        internal static int timeErrorSleepThread = 2 * 60 * 1000;

        public static Boolean infoSuccess = false;
        public static Boolean updateConcepts = false;
        public static Boolean updatePersons = false;

        public SyncDeviceThread() {
        }

        public void Start() {
            running = true;
        }

        /// <summary>
        /// Runs on the calling thread and returns only when login or info fails, SyncDevice reports
        /// FAIL, or an exception escapes the inner handler; otherwise passes alternate with sleeps
        /// of timeSleepThread.
        /// </summary>
        public void Run() {
            while (true) {
                try {
                    if (running) {
                        FalconFacade.Instance.logDebug("Processing infoSuccess=" + infoSuccess, logger);

                        try {
                            if (!infoSuccess) {
                                if (processInfoFacade() != Command.SUCCESS) {
                                    // A failed login or info exchange ends the loop for good, not
                                    // just this pass.
                                    running = false;
                                    break;
                                }
                            }
                            Device deviceObj = MainDbModel.databaseManager.GetFirstDevice();

                            if (SyncDevice(deviceObj) == Command.FAIL) {
                                running = false;
                                break;
                            }

                            // Process the pending tables defined in the device table
                            DeviceFacade.SendPersonNotProcessed(deviceObj);
                            DeviceFacade.sendFPNotProcessed(deviceObj);
                            DeviceFacade.sendAttendanceNotProcessed(deviceObj);
                            // Clearing running makes the next iteration take the sleep branch,
                            // which sets it back to true before sleeping, so the next pass starts
                            // after the pause.
                            running = false;
                        } catch (Exception e) {
                            FalconFacade.Instance.logError(e.Message, logger);
                            // Any error in a pass forces login and info to run again on the next
                            // pass, which starts after timeErrorSleepThread because running stays
                            // true.
                            infoSuccess = false;
                            Thread.Sleep(timeErrorSleepThread);
                        }

                    } else {
                        FalconFacade.Instance.logDebug("Sleeping..." + timeSleepThread, logger);
                        running = true;
                        Thread.Sleep(timeSleepThread);
                    }
                } catch (Exception e) {
                    FalconFacade.Instance.logError(" Deja de enviar solicitudes", logger);
                    FalconFacade.Instance.logInfo(e.Message, logger);
                    running = false;
                    break;
                }
            }
        }

        protected static string getInfoDeviceData() {

            if (LOCALIPADDR == null) {
                LOCALIPADDR = FuncUtils.GetLocalIPAddress();
            }

            // The person count is reduced by one and clamped at zero: 5 stored persons report USER
            // 4, and 0 persons report 0 instead of -1.
            Int32 PERSON = MainDbModel.databaseManager.GetCount<Person>() - 1;

            if (PERSON < 0) {
                PERSON = 0;
            }

            String VERSION = DeviceFacade.VERSION;
            String USER = PERSON.ToString();
            String FP = MainDbModel.databaseManager.GetCount<FingerPrint>().ToString();
            String TXN = MainDbModel.databaseManager.GetCount<Attendance>().ToString();

            String IP = LOCALIPADDR;
            // Produces a query suffix of the form "&INFO=<version>,4,10,37,<ip>": version, user
            // count, fingerprint count, attendance count and local IP.
            string INFODATA = $"&INFO={VERSION},{USER},{FP},{TXN},{IP}";

            return INFODATA;
        }


        /// <summary>
        /// Retrieves and executes the command on the indicated device, the result is written back to the device
        /// </summary>
        /// <returns></returns>
        protected static string SyncDevice(Device deviceObj) {

            if (deviceObj == null) {
                FalconFacade.Instance.logError("SyncDevice not found device", logger);
                return Command.FAIL;
            }

            string ip_address = deviceObj.ip_address;
            string ip_port = deviceObj.ip_port;
            string identification = deviceObj.identification;


            string INFODATA = getInfoDeviceData();


            string URL = "https://" + ip_address + ":" + ip_port + "/iclock/getrequest?SN=" + identification;
            string POSTURL = "https://" + ip_address + ":" + ip_port + "/iclock/devicecmd?SN=" + identification;

            List<String> response;
            string headerID;

            while (true) {
                // Only the first poll carries the INFO suffix; it is cleared right after, so later
                // polls in the same call send the bare getrequest URL.
                response = AuthCryptSessionChannel.Instance.getURL(URL + INFODATA);
                if (response == null) {
                    FalconFacade.Instance.logError("SyncDevice no response to=" + URL + INFODATA, logger);
                    return Command.FAIL;
                }

                INFODATA = "";
                StringBuilder retPost = new StringBuilder();

                foreach (string line in response) {
                    retPost.Append(ProcessCommandLine(deviceObj, line));
                }

                // Each round's results are posted back and the server is polled again; the loop
                // ends on the first response in which every line is empty or "OK".
                if (retPost.Length > 0) {
                    FalconFacade.Instance.logTrace(POSTURL + "  retPost=" + retPost, logger);

                    // complete with the content, for the SN (serial number) of the device
                    // The retPost looks like "ID=1&Return=1000&CMD=DATA\n"

                    AuthCryptSessionChannel.Instance.postUrl(POSTURL, retPost.ToString(), 0);
                } else {
                    break;
                }
            }
            // Returns the first line of the last response, or null if that response was empty; Run
            // only compares the result with Command.FAIL.
            if (response.Count > 0) {
                headerID = response[0];
            } else {
                return null;
            }

            return headerID;
        }

        /// <summary>
        /// line example ID=bbbb1:search 07 check:16:1 07 00 00 00 00 00 00 00 00 00 00 00 00 00 00 1d 
        /// </summary>
        /// <param name="line"></param>
        public static string ProcessCommandLine(Device deviceObj, string line) {

            if (line.Equals("") || line.Equals("OK")) {
                return "";
            }
            // Splits into at most three parts on ':', so "x:42:a:b" gives ID "42" and command
            // "a:b"; the first part is ignored.
            string[] lineAr = line.Split(":".ToCharArray(), 3);

            // A line with fewer than two colons throws, which abandons the whole SyncDevice call
            // and ends up in Run's error handler.
            if (lineAr.Length < 3) {
                FalconFacade.Instance.logError("Format Error:\"" + line + "\" split:" + lineAr, logger);
                throw new Exception("Format Error:\"" + line + "\" split:" + lineAr);
            }

            String ID = lineAr[1];
            String command = lineAr[2];
            // Stays "1" if executeCommand throws, so a reply is still posted for that ID.
            String ret = "1";
            string retValue;
            try {
                ret = executeCommand(deviceObj, command);
            } catch (Exception e) {
                FalconFacade.Instance.logError(e.Message, logger);
            }

            StringBuilder retPost = new StringBuilder();

            retPost.Append("ID=")
                .Append(ID)
                .Append("&Return=")
                .Append(ret)
                .Append("&CMD=DATA")
                .Append("\n");
            retValue = retPost.ToString();

            FalconFacade.Instance.logInfo(
                "processCommandLine: " + deviceObj.identification +
                " command:" + line +
                " ret:" + ret +
                " retValue:" + retValue, logger);

            return retValue;
        }

        /// <summary>
        /// Executes the command, two types of command can occur,
        ///
        ///   - Commands commands command that the device sends to the server
        ///   - Commands commands command, that the server sends to the device
        ///
        /// Both have the same structure, but with different contents
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static string executeCommand(Device deviceObj, string command) {
            // CommandsMap parses the raw command text into an ExecuteCommand, which DeviceFacade
            // then runs against the device.
            ExecuteCommand cmd = CommandsMap.Str2Command(command);
            return DeviceFacade.execute(deviceObj, cmd);
        }

        public string processInfoFacade() {
            Device deviceObj = MainDbModel.databaseManager.GetFirstDevice();
            // Device info is processed only after a successful login; otherwise the login result
            // is returned unchanged.
            string ret = DeviceFacade.SendLogin(deviceObj);
            if (ret == Command.SUCCESS) {
                return DeviceFacade.processInfo(deviceObj);
            } else {
                return ret;
            }
        }

        public static String getConcept(String ctcOnlineUrl) {
            return RestEasy.getConcept(ctcOnlineUrl);
        }
    }
}
