/*
 * Speaks the device side of the /iclock/ HTTP endpoints through AuthCryptSessionChannel, building
 * every URL from the device record's address, port and identification. processInfo copies the
 * server's option lines into the Device row and sets SyncDeviceThread.infoSuccess, which execute
 * clears again on CHECK, INFO and REBOOT. execute applies one server command to the local Database
 * and moves the processed marks: "F" queues persons, fingerprints or attendance for upload, and
 * "T" is the mark a row gets once it has been sent. Each of the three send methods gives
 * sendNotProcessed a loader, a line formatter and a marker. sendNotProcessed then posts batches of
 * SIZE_BUNCH rows until nothing is pending or a post is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Model;
using Newtonsoft.Json;
using NLog;
using SynchronizationProtocol;

namespace ComunicationProtocol
{
    /// <summary>
    /// The push device's side of the iclock protocol: login, device info, the server's commands
    /// run against the local database, and the upload of pending persons, fingerprints and
    /// attendance. Network failures are logged and answered, never thrown.
    /// </summary>
    public class DeviceFacade
    {
        /// <summary>
        /// Passed to every FalconFacade log call here, so the entries carry this class's name.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Push protocol version sent with the info request; MainActivity sets it to the app version.
        /// </summary>
        public static String VERSION = "";

        /// <summary>
        /// Rows per upload post. It also caps the attendance list, which is loaded whole and then
        /// cut with Take.
        /// </summary>
        private const int SIZE_BUNCH = 50;

        private static string getBaseUrl(Device device)
        {
            // The scheme is always https, and the trailing slash lets callers append the endpoint
            // directly, as in "login?SN=" or "cdata?SN=".
            return "https://" + device.ip_address + ":" + device.ip_port + "/iclock/";
        }

        private static string getFirstLine(string response)
        {
            // A null response becomes "", and Split always yields at least one element, so this
            // never throws. Trim also drops the '\r' of a CRLF line, so "OK\r\nmore" gives "OK".
            return (response ?? "").Split('\n')[0].Trim();
        }

        /// <summary>
        /// Logs in with the credentials of the setup dialog; returns the server's result code, or a
        /// short error text when the server can't be reached.
        /// </summary>
        public static string SendLogin(Device device)
        {
            try
            {
                // The credentials come from Config under the same keys that name the fields in the
                // body. The setup dialog stores the password as an MD5 of the typed text, so the
                // hash is what gets sent.
                string user = MainDbModel.databaseManager.GetConfigParemeterValue(Command.FUNCT_USERNAME, "");
                string password = MainDbModel.databaseManager.GetConfigParemeterValue(Command.FUNCT_PASSWORD, "");
                // One tab-separated line: the login function name, then "key=value" for the user
                // and the password. An empty Config value still sends "key=".
                string body = Command.FUNCT_LOGIN + "\t" + Command.FUNCT_USERNAME + "=" + user + "\t" + Command.FUNCT_PASSWORD + "=" + password;
                string response = AuthCryptSessionChannel.Instance.postUrl(getBaseUrl(device) + "login?SN=" + device.identification, body, 0);
                string ret = getFirstLine(response);
                FalconFacade.Instance.logInfo("SendLogin SN=" + device.identification + " ret=" + ret, logger);
                return ret;
            }
            catch (Exception e)
            {
                // GetBaseException reports the innermost cause, such as the socket error under an
                // HttpRequestException. The message is returned in place of a result code, so
                // callers can only tell it apart by comparing it with the known codes.
                string error = e.GetBaseException().Message;
                FalconFacade.Instance.logError("SendLogin " + error, logger);
                return error;
            }
        }

        /// <summary>
        /// Asks the server for the device options and stores them in the device record.
        /// </summary>
        public static string processInfo(Device device)
        {
            try
            {
                string url = getBaseUrl(device) + "cdata?SN=" + device.identification + "&options=all&pushver=" + VERSION;
                List<string> response = AuthCryptSessionChannel.Instance.getURL(url);
                // With no lines at all, the answer is a text naming the device address, and the
                // device row is left untouched.
                if (response == null || response.Count == 0)
                {
                    return "Sin respuesta de " + device.ip_address;
                }
                // Only a reply whose first line starts with "GET OPTION FROM" (in any case)
                // carries options. Any other first line, typically a server error, is returned
                // trimmed as the result.
                if (!response[0].StartsWith("GET OPTION FROM", StringComparison.OrdinalIgnoreCase))
                {
                    return response[0].Trim();
                }
                // Every line after the header is trimmed and parsed into name/value pairs. An
                // option missing from the reply leaves the matching device field as it was.
                Dictionary<string, string> options = CommandsMap.parseNameValueLines(response.Skip(1).Select(x => x.Trim()).ToArray());
                string value;
                if (options.TryGetValue("ATTLOGStamp", out value)) device.logStamp = value;
                if (options.TryGetValue("OPERLOGStamp", out value)) device.opLogStamp = value;
                if (options.TryGetValue("ATTPHOTOStamp", out value)) device.photoStamp = value;
                if (options.TryGetValue("ErrorDelay", out value)) device.ErrorDelay = value;
                if (options.TryGetValue("Delay", out value)) device.delay = value;
                if (options.TryGetValue("TransTimes", out value)) device.transTimes = value;
                // TransInterval and TimeZone are the only options converted to numbers with
                // FuncUtils.parse. The others are stored as received.
                if (options.TryGetValue("TransInterval", out value)) device.transInterval = FuncUtils.parse(value);
                if (options.TryGetValue("TransFlag", out value)) device.TransFlag = value;
                if (options.TryGetValue("TimeZone", out value)) device.TimeZone = FuncUtils.parse(value);
                if (options.TryGetValue("Realtime", out value)) device.realtime = value;
                if (options.TryGetValue("Encrypt", out value)) device.encrypt = value;
                // The row is written once, after all options are applied. If an earlier step
                // throws, nothing is saved, though the in-memory Device may already hold some new
                // values.
                MainDbModel.databaseManager.UpdateDevice(device);
                // Set only after a successful save. It tells SyncDeviceThread that the info
                // exchange is done until execute clears it.
                SyncDeviceThread.infoSuccess = true;
                return Command.SUCCESS;
            }
            catch (Exception e)
            {
                string error = e.GetBaseException().Message;
                FalconFacade.Instance.logError("processInfo " + error, logger);
                return error;
            }
        }

        /// <summary>
        /// Runs one command of the server against the local database and returns its result code.
        /// </summary>
        public static string execute(Device device, ExecuteCommand cmd)
        {
            // A command with no parameters gets an empty case-insensitive map, so every lookup
            // below simply misses instead of failing on null.
            Dictionary<string, string> data = cmd.getCommandLeft() ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Database db = MainDbModel.databaseManager;
            string pin = data.ContainsKey(Command.PIN) ? data[Command.PIN] : null;
            // The person is loaded once, before the switch, for every command. Commands without a
            // PIN load with a null pin and ignore the result.
            Person person = db.loadPerson(pin, 0);
            switch (cmd.getCommandMap())
            {
                case Command.DATA_USER:
                    if (string.IsNullOrEmpty(pin))
                    {
                        return Command.PARAMETER_ERROR;
                    }
                    // DATA_USER is an upsert. An unknown PIN creates a new Person, and a known one
                    // is updated in place.
                    return saveUser(db, person ?? new Person(), pin, data);
                case Command.DATA_FP:
                    if (person == null)
                    {
                        return Command.USER_NOT_EXISTS;
                    }
                    return saveFingerPrint(db, person, data);
                case Command.DEL_USER:
                    if (person == null)
                    {
                        return Command.USER_NOT_EXISTS;
                    }
                    // Dependent rows go first: fingerprints, then the person's attendance, then
                    // the person.
                    db.DeleteFingerPrintPerson(person);
                    db.Delete<Attendance>(x => x.person_id == person.ID);
                    db.DeletePerson(person.ID);
                    return Command.SUCCESS;
                case Command.QUERY_USER:
                    // With a known PIN only that person is queued again. A missing or unknown PIN
                    // falls through to queueing every person.
                    if (person != null)
                    {
                        person.processed = "F";
                        db.UpdatePerson(person);
                    }
                    else
                    {
                        db.setAllProcessedPerson("F");
                    }
                    return Command.SUCCESS;
                case Command.DATA_QUERY_TABLE:
                    // A missing tablename becomes "", which queryTable answers with
                    // PARAMETER_ERROR.
                    return queryTable(db, data.ContainsKey("tablename") ? data["tablename"] : "");
                case Command.CLEAR_LOG:
                    db.Delete<Attendance>();
                    return Command.SUCCESS;
                case Command.CLEAR_DATA:
                    // Same child-first order as DEL_USER: attendance, then fingerprints, then
                    // persons.
                    db.Delete<Attendance>();
                    db.Delete<FingerPrint>();
                    db.Delete<Person>();
                    return Command.SUCCESS;
                case Command.CLEAR_PHOTO:
                    // Photos are cleared by nulling the columns with raw SQL. The person and
                    // attendance rows themselves stay.
                    MainDbModel.executeSQL(null, "UPDATE Person SET profile_picture = NULL");
                    MainDbModel.executeSQL(null, "UPDATE Attendance SET photo = NULL");
                    return Command.SUCCESS;
                case Command.CHECK:
                    // CHECK queues all three tables for a full upload and clears infoSuccess, so
                    // the options are fetched again.
                    db.setAllProcessedPerson("F");
                    db.setAllProcessedFinger("F");
                    db.setAllProcessedAtt("F");
                    SyncDeviceThread.infoSuccess = false;
                    return Command.SUCCESS;
                case Command.INFO:
                case Command.REBOOT:
                    SyncDeviceThread.infoSuccess = false;
                    return Command.SUCCESS;
                case Command.SET_OPTION:
                case Command.SET_OPTIONS:
                    // Every parameter of the command becomes a Config row: it is updated when the
                    // name exists and inserted otherwise. Any PIN entry in the map is stored the
                    // same way.
                    foreach (var pair in data)
                    {
                        Config config = db.GetConfigParameter(pair.Key);
                        if (config == null)
                        {
                            db.SaveConfig(new Config { name_parameter = pair.Key, value_parameter = pair.Value });
                        }
                        else
                        {
                            config.value_parameter = pair.Value;
                            db.UpdateConfig(config);
                        }
                    }
                    return Command.SUCCESS;
                case Command.DATA_UPDATE_USERAUTH:
                    if (person == null)
                    {
                        return Command.USER_NOT_EXISTS;
                    }
                    // TZ wins over AuthorizeTimezoneId. When neither is present the person's
                    // timezones are cleared to null.
                    person.timezones = data.ContainsKey(Command.TZ) ? data[Command.TZ] : (data.ContainsKey("AuthorizeTimezoneId") ? data["AuthorizeTimezoneId"] : null);
                    db.UpdatePerson(person);
                    return Command.SUCCESS;
                case Command.DATA_UPDATE_BIOPHOTO:
                    if (person == null)
                    {
                        return Command.USER_NOT_EXISTS;
                    }
                    // A command without CONTENT clears the profile picture rather than leaving it.
                    person.profile_picture = data.ContainsKey(Command.CONTENT) ? data[Command.CONTENT] : null;
                    db.UpdatePerson(person);
                    return Command.SUCCESS;
                case Command.INSERT:
                case Command.DELETE:
                    // One handler serves both commands. The flag tells it whether to insert or
                    // delete.
                    return insertOrDelete(db, cmd.getCommandMap() == Command.INSERT, data);
                default:
                    FalconFacade.Instance.logError("execute unknown command " + cmd.getCommandMap(), logger);
                    return Command.PARAMETER_ERROR;
            }
        }

        /// <summary>
        /// Only the fields present in the command overwrite the person. Missing keys keep the
        /// stored values, and numeric fields go through FuncUtils.parse.
        /// </summary>
        private static string saveUser(Database db, Person person, string pin, Dictionary<string, string> data)
        {
            string value;
            person.device_user_id = pin;
            if (data.TryGetValue(Command.Name, out value)) person.name = value;
            if (data.TryGetValue(Command.Pri, out value)) person.privilege = FuncUtils.parse(value);
            if (data.TryGetValue(Command.Passwd, out value)) person.password = value;
            if (data.TryGetValue(Command.Card, out value)) person.card = value;
            if (data.TryGetValue(Command.Grp, out value)) person.accGroup = FuncUtils.parse(value);
            if (data.TryGetValue(Command.TZ, out value)) person.timezones = value;
            if (data.TryGetValue(Command.last_name, out value)) person.last_name = value;
            if (data.TryGetValue(Command.identification, out value)) person.identification = value;
            if (data.TryGetValue(Command.person_id, out value)) person.person_id = FuncUtils.parse(value);
            if (data.TryGetValue(Command.branch_office_id, out value)) person.branch_office_id = FuncUtils.parse(value);
            if (data.TryGetValue(Command.area_id, out value)) person.area_id = FuncUtils.parse(value);
            if (data.TryGetValue(Command.profile_picture, out value)) person.profile_picture = value;
            if (data.TryGetValue(Command.VERIFY_PERMISSIONS, out value)) person.verify_permissions = FuncUtils.parse(value);
            // Marked "T", the same mark the upload gives accepted rows, so a person written from
            // the server counts as already sent.
            person.processed = "T";
            db.SaveEmploy(person);
            return Command.SUCCESS;
        }

        private static string saveFingerPrint(Database db, Person person, Dictionary<string, string> data)
        {
            // A missing FID means finger 0, and a missing FTYPE means FingerPrint.FP. Together
            // with the person these three values identify the template row.
            int fingerId = data.ContainsKey(Command.FID) ? FuncUtils.parse(data[Command.FID]) : 0;
            int tmpType = data.ContainsKey(Command.FTYPE) ? FuncUtils.parse(data[Command.FTYPE]) : FingerPrint.FP;
            FingerPrint fp = db.loadFP(person.ID, fingerId, tmpType) ?? new FingerPrint();
            fp.person_id = person.ID;
            fp.fingerid = fingerId;
            fp.tmp_type = tmpType;
            if (data.ContainsKey(Command.Size)) fp.size = FuncUtils.parse(data[Command.Size]);
            if (data.ContainsKey(Command.Valid)) fp.valid = FuncUtils.parse(data[Command.Valid]);
            if (data.ContainsKey(Command.TMP)) fp.template = data[Command.TMP];
            // The hash is recomputed from whatever template the row now holds. If the command
            // carried no TMP, that is the stored template.
            fp.templateMD5 = Utils.GetMd5(fp.template);
            fp.processed = "T";
            // A positive ID means loadFP found an existing row. A new FingerPrint still has no ID
            // and is inserted.
            if (fp.ID > 0)
            {
                db.UpdateFingerPrint(fp);
            }
            else
            {
                db.SaveFingerPrint(fp);
            }
            return Command.SUCCESS;
        }

        private static string queryTable(Database db, string tableName)
        {
            // Table names are matched in lower case, so "ATTLOG" and "attlog" both queue
            // attendance. The command only queues rows again; the upload methods send them.
            switch (tableName.ToLower())
            {
                case "user":
                    db.setAllProcessedPerson("F");
                    return Command.SUCCESS;
                case "fingertmp":
                case "biodata":
                case "templatev10":
                    db.setAllProcessedFinger("F");
                    return Command.SUCCESS;
                case "transaction":
                case "attlog":
                    db.setAllProcessedAtt("F");
                    return Command.SUCCESS;
                default:
                    return Command.PARAMETER_ERROR;
            }
        }

        /// <summary>
        /// The only types insertOrDelete will deserialize. They are matched by short type name,
        /// ignoring case.
        /// </summary>
        private static readonly Type[] modelClasses = { typeof(Menu), typeof(CalendarService), typeof(MenuService), typeof(PersonMenu), typeof(Rule), typeof(Concept) };

        private static string insertOrDelete(Database db, bool insert, Dictionary<string, string> data)
        {
            string className = data.ContainsKey(Command.CLASS) ? data[Command.CLASS] : "";
            Type type = modelClasses.FirstOrDefault(x => x.Name.Equals(className, StringComparison.OrdinalIgnoreCase));
            // An unknown or missing class name, or a command without CONTENT, is rejected before
            // any JSON is parsed.
            if (type == null || !data.ContainsKey(Command.CONTENT))
            {
                return Command.PARAMETER_ERROR;
            }
            object item = JsonConvert.DeserializeObject(data[Command.CONTENT], type);
            // A MenuService is always deleted first. An insert therefore replaces the matching
            // entry instead of adding a second one, and a delete is just that removal.
            if (item is MenuService menuService)
            {
                db.DeleteMenuService(menuService);
                if (insert)
                {
                    db.Insert(item);
                }
            }
            else if (insert)
            {
                db.Insert((NAIBase)item);
            }
            else
            {
                db.Delete(item);
            }
            return Command.SUCCESS;
        }

        public static void SendPersonNotProcessed(Device device)
        {
            // Persons go to the OPERLOG table as one "USER PIN=..." line each, with fields
            // separated by tabs. A person is marked "T" only after the whole batch is accepted.
            sendNotProcessed(device, "OPERLOG",
                () => MainDbModel.databaseManager.getListPersonNotProcessed(0, SIZE_BUNCH),
                person => "USER PIN=" + person.device_user_id + "\tName=" + person.name + "\tPri=" + person.privilege + "\tPasswd=" + person.password
                    + "\tCard=" + person.card + "\tGrp=" + person.accGroup + "\tTZ=" + person.timezones + "\tlast_name=" + person.last_name
                    + "\tidentification=" + person.identification,
                person => { person.processed = "T"; MainDbModel.databaseManager.UpdatePerson(person); });
        }

        public static void sendFPNotProcessed(Device device)
        {
            // The PIN is looked up per fingerprint through getPin. A fingerprint whose person no
            // longer exists is sent with an empty "PIN=", because concatenating null gives "".
            sendNotProcessed(device, "OPERLOG",
                () => MainDbModel.databaseManager.getListFingerPrintNotProcessed(0, SIZE_BUNCH),
                fp => "FP PIN=" + getPin(fp.person_id) + "\tFID=" + fp.fingerid + "\tSize=" + fp.size + "\tValid=" + fp.valid
                    + "\ttype=" + fp.tmp_type + "\tTMP=" + fp.template,
                fp => { fp.processed = "T"; MainDbModel.databaseManager.UpdateFingerPrint(fp); });
        }

        public static void sendAttendanceNotProcessed(Device device)
        {
            // Attendance lines carry no field names, only tab-separated values in a fixed order:
            // PIN, time, attendance type, verification mode, work code, GPS position.
            sendNotProcessed(device, "ATTLOG",
                () => MainDbModel.databaseManager.getListAttendanceNotProcessed(device).Take(SIZE_BUNCH).ToList(),
                att => getPin(att.person_id) + "\t" + att.time + "\t" + att.attendance_type_id + "\t" + att.verification_mode_id
                    + "\t" + att.work_code + "\t" + att.gps_position,
                att => { att.processed = "T"; MainDbModel.databaseManager.UpdateAttendance(att); });
        }

        /// <summary>
        /// Returns null when the person id matches no row.
        /// </summary>
        private static string getPin(int personId)
        {
            return MainDbModel.databaseManager.GetPerson(personId)?.device_user_id;
        }

        /// <summary>
        /// Posts the pending rows SIZE_BUNCH at a time; the rows of a post answered "OK" are marked
        /// sent, any other answer leaves them for the next pass.
        /// </summary>
        private static void sendNotProcessed<T>(Device device, string table, Func<List<T>> pending, Func<T, string> toLine, Action<T> markSent)
        {
            try
            {
                string url = getBaseUrl(device) + "cdata?SN=" + device.identification + "&table=" + table;
                // The loader runs again on every pass and returns new rows because markSent has
                // changed the marks of the previous batch.
                while (true)
                {
                    List<T> rows = pending();
                    if (rows.Count == 0)
                    {
                        return;
                    }
                    StringBuilder body = new StringBuilder();
                    foreach (T row in rows)
                    {
                        body.Append(toLine(row)).Append("\n");
                    }
                    string response = AuthCryptSessionChannel.Instance.postUrl(url, body.ToString(), 0);
                    // A null or empty response fails this test like any other reply, and the whole
                    // upload stops. The rows stay unsent until the next call.
                    if (!getFirstLine(response).StartsWith("OK"))
                    {
                        FalconFacade.Instance.logError("send " + table + " not accepted: " + response, logger);
                        return;
                    }
                    // All rows of the accepted post are marked, one update per row.
                    rows.ForEach(markSent);
                    // A short batch means the queue is empty, which saves one query. For example,
                    // 120 pending rows are posted as 50, 50 and 20, and the loop ends after the
                    // 20. With exactly 100 rows, a third load returns nothing and the method
                    // returns at the empty check.
                    if (rows.Count < SIZE_BUNCH)
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in the post leaves the current batch unmarked, so it is sent again on
                // the next call. Batches already accepted stay marked.
                FalconFacade.Instance.logError("send " + table + " " + e.GetBaseException().Message, logger);
            }
        }
    }
}
