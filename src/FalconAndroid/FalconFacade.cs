/*
 * Acts as the single entry point that the Android app uses to log, record attendance, start and
 * end remote sessions and read server configuration. One shared instance holds the web
 * connections, the session id and a cached AppConfig. Attendance flows from password or other
 * verification through SaveAndSendAtt, which builds and saves a local Attendance before sending it
 * and reporting each outcome through the IFFCallBack. isServerConfigured must run before web calls
 * because it points both connections at the configured server. Logging goes to NLog files, to the
 * cloud log service when enabled, and to the web connection.
 */
using System;
using FalconMobile.webConnection;
using Plugin.Media.Abstractions;
using NLog;
using Newtonsoft.Json.Linq;
using SynchronizationProtocol;
using System.Globalization;
using System.IO;
using System.Text;
using FalconApplication;
using Model;
using System.Collections.Generic;
using System.Linq;
using ComunicationProtocol;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.IO.Compression;
using System.IO.Pipes;

namespace FalconAndroid
{
    public class FalconFacade
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private static FalconFacade instance = null;

        private WebConnectionAsync webConAsync;
        private WebConnection webCon;
        string session;
        AppConfig appConfig = null;

        private ICloudLogService cloudLogService;

        /// <summary>
        /// Lowercase-insensitive substrings matched by isAppException; for example
        /// "com.samsung.android.app" matches the "samsung" entry.
        /// </summary>
        public static List<string> appExceptions = new List<string>() {"compensar", "lenovo", "xiaomi", "samsung", "huawei", "nokia", "sony", "alcatel", "blackberry", "blu.", "zte.", "microsoft",
            "fmradio", ".lg", "motorola", "aurora", "kubo.emi"};

        #region Constructor
        /// <summary>
        /// Lazily creates the one shared instance on first access, so every caller shares the same
        /// session, cached AppConfig and connections.
        /// </summary>
        public static FalconFacade Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FalconFacade();
                }
                return instance;
            }
        }

        /// <summary>
        /// Private so that instances only come from Instance; both the async and the blocking
        /// connection are built here and kept for the instance's lifetime.
        /// </summary>
        private FalconFacade()
        {
            //Instanciar cloudLogService
            cloudLogService = new CloudLogService();



            webConAsync = new WebConnectionAsync();
            webCon = new WebConnection();
        }
        #endregion Constructor

        #region temp_to_log
        /// <summary>
        /// Metodo temporal que manipula los logs dentro de falconAndroid para realizar algunas opciones personalizadas
        /// </summary>
        public static void configLog()
        {
            // The log directory is a "Log" folder beside the Personal folder, and the file inside
            // it is falcon.log.
            getLogFileName(out string logPath, out string path);
            if(!File.Exists(path))
                Directory.CreateDirectory(logPath);            
            // A new configuration replaces whatever NLog had, so only these two targets stay
            // active after the call.
            NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();
            var fileTarget = new NLog.Targets.FileTarget("f1");
            fileTarget.FileName = path;
            config.AddTarget(fileTarget);
            // Every level from Trace through Fatal goes to the file target, and the next rule
            // sends the same range from all loggers to the trace output.
            config.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, "f1");

            var tt = new NLog.Targets.TraceTarget("tt");
            config.AddTarget(tt);
            config.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, "tt", "*");

            NLog.LogManager.Configuration = config;
        }

        public void CloudInitialize(string key, ReleaseAvailableCallbackFalcon.DisplayAlert releaseCallback = null)
        {
            cloudLogService.Initialize(key, releaseCallback);
        }

        public void CloudLogError(Exception ex, Dictionary<string, string> properties = null, bool attachLogs = true, bool deleteLogs = true)
        {
            cloudLogService.LogError(ex, properties, attachLogs, deleteLogs);
        }

        public void CloudLogEvent(string name, Dictionary<string, string> properties = null)
        {
            cloudLogService.LogEvent(name, properties);
        }

        public async Task<string> ManageCrashAsync()
        {
            return await cloudLogService.ManageCrashAsync();
        }

        public void CheckForUpdate()
        {
            cloudLogService.CheckForUpdate();
        }

        /// <summary>
        /// Reads falcon.log whole, wraps it as a single zip entry and returns the zip bytes; the
        /// file must exist, because ReadAllBytes throws otherwise.
        /// </summary>
        public static byte[] compressLogs(bool delete = true)
        {
            getLogFileName(out string logPath, out string path);
            // The entry name carries a 14-digit local timestamp from year down to second, so
            // successive exports get distinct names.
            var name = "export_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
            var fileBytes = File.ReadAllBytes(path);
            byte[] zipBytes;

            using (MemoryStream zipStream = new MemoryStream())
            {
                // leaveOpen is true so that disposing the archive, which writes the zip directory,
                // leaves zipStream readable for ToArray below.
                using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(zipStream, ZipArchiveMode.Create, true))
                {
                    using (System.IO.Stream fileStreamInZip = archive.CreateEntry(name, CompressionLevel.Optimal).Open())
                    {
                        using (System.IO.Stream fileStream = new MemoryStream(fileBytes))
                        {                            
                            fileStream.CopyTo(fileStreamInZip);
                        }
                    }
                }

                // Taken only after the archive's using block ends; reading earlier would give an
                // incomplete zip.
                zipBytes = zipStream.ToArray();
            }

            // Deletion happens only after the bytes are in memory; logZipWeb passes false and
            // deletes the file itself once the upload succeeds.
            if(delete)
                File.Delete(path);

            return zipBytes;

        }

        /// <summary>
        /// Path.Combine does not collapse "..", so the returned paths keep the parent step
        /// literally; configLog, compressLogs and logZipWeb all use these same paths.
        /// </summary>
        private static void getLogFileName(out string logPath, out string path)
        {
            var nameFile = "falcon.log";

            string root = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            logPath = Path.Combine(root, "..", "Log");
            path = Path.Combine(logPath, nameFile);
        }

        #endregion temp_to_log      
        
        #region Exception
        public static bool isAppException(string appName)
        {
            // Lowercasing both sides makes the substring test case-insensitive; a null appName
            // throws here.
            appName = appName.ToLower();            
            if (appExceptions.FirstOrDefault(x => appName.Contains(x.ToLower())) != null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Authentication Category

        /// <summary>
        /// Returns true when the password matches and the attendance flow ran, even if that flow
        /// produced no attendance; any exception is sent to the cloud log and gives false.
        /// </summary>
        public async Task<bool> VerifySaveAndSendAsync(Person employ, String password, IFFCallBack callback, IGPSCameraDevice gpsCameraDevice)
        {            
            try
            {
                var password2 = CalculateMD5Hash(password);

                logDebug("VerifySaveAndSendAsync", logger);

                String password1 = employ.password;
                // The stored value is tried both as the hash itself and as AES-128 ciphertext
                // decrypted with the key and IV from EncryptTools, so either storage form is
                // accepted.
                String password1Decrypted = EncryptTools.decryptAES128(password1, EncryptTools.deObfuscateStr(EncryptTools.KEY), EncryptTools.IV);
                // password2 is the lowercase hex MD5 of the typed password, so the stored form
                // must be in that same lowercase hex shape to match.
                if (password2 == password1 || password1Decrypted == password2) {
                    await SaveAndSendAtt(employ, Attendance.PASSWORD, callback, gpsCameraDevice);
                    return true;
                }
            }
            catch (Exception ex)
            {                
                CloudLogError(ex);
                logError(ex.Message, logger);
            }
            return false;
        }

        /// <summary>
        /// BitConverter gives uppercase pairs joined by dashes; removing dashes and lowercasing
        /// yields 32 lowercase hex characters for the 16-byte hash.
        /// </summary>
        public string CalculateMD5Hash(String input)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty).ToLower();
        }

        #endregion Authentication Category

        #region Attendances Category

        /// <summary>
        /// Sends one cloud event for the verification mode when it is fingerprint, voice or
        /// password, plus an "Attendance" event on every call, then builds the record and sends it
        /// only if building succeeded.
        /// </summary>
        public async Task SaveAndSendAtt(Person employ, int verifyMode, IFFCallBack callback, IGPSCameraDevice gpsCameraDevice)
        {
            logDebug("SaveAndSendAtt", logger);

            if (verifyMode == Attendance.FINGERPRINT)
                CloudLogEvent("FingerPrint");
            
            if (verifyMode == Attendance.VOICE)
                CloudLogEvent("Voice");

            if (verifyMode == Attendance.PASSWORD)
                CloudLogEvent("Password");

            CloudLogEvent("Attendance");

            // The first device row supplies the device, enterprise and branch ids for the
            // attendance and the serial used when sending.
            Device device = MainDbModel.databaseManager.GetFirstDevice();
            Attendance att = await AttendanceOkAsync(employ, verifyMode, device, callback, gpsCameraDevice);
            if (att != null)
            {
                await SendAtt(employ, att, device, callback, gpsCameraDevice);
            }
        }



        /// <summary>
        /// Sends an already saved attendance and reports SAVED_ATT, SUCCESS_ATT or ATT_FAILED
        /// through the callback.
        /// </summary>
        private async Task SendAtt(Person employ, Attendance at, Device device, IFFCallBack callback, IGPSCameraDevice gpsCameraDevice)
        {
            if (at == null)
            {
                logDebug("sendAtt at null", logger);
                return;
            }
            // The live argument 1 is passed here; attRecordAsync otherwise defaults it to 0.
            JObject jObjectRes = await Instance.attRecordAsync(employ, at, device, 1);                              

            if (jObjectRes == null)
            {
                // With no server answer the method returns before the processed flag is set, so
                // the local record keeps processed "F".
                callback.ProcessResponse(IFFCallBack.SAVED_ATT, null, 0);
                return;
            }
            else
            {
                //Marcacion exitosa
                if (jObjectRes["result"].ToString() == "OK")
                {
                    callback.ProcessResponse(IFFCallBack.SUCCESS_ATT, null, 0);
                }
                else
                {
                    callback.ProcessResponse(IFFCallBack.ATT_FAILED, "Marcacion Fallida: " + jObjectRes["result"].ToString(), 0);
                }
            }
            //Sin importar que la marcacion no sea exitosa se marca como procesada 
            //para evitar reproceso de la marcacion por error
            at.processed = "T";
            MainDbModel.databaseManager.UpdateAttendance(at);
            // Runs after the current record has been marked, so it is not among the unprocessed
            // attendances sent for this device.
            DeviceFacade.sendAttendanceNotProcessed(device);
        }

        /// <summary>
        /// Builds and saves an attendance, or returns null after reporting why through the
        /// callback; photo, fake-GPS and location checks run in that order and any failure stops
        /// before saving.
        /// </summary>
        private async Task<Attendance> AttendanceOkAsync(Person person, int verify, Device device, IFFCallBack callback, IGPSCameraDevice gpsCameraDevice)
        {
            logDebug("AttendanceOkAsync", logger);
            string base64Pic = null;
            // When photo attendance is on, the camera is tried at most twice and the user is
            // prompted before each try; a second null gives up.
            if (isPhotoAttEnabled())
            {
                callback.ProcessResponse(IFFCallBack.SHOW_MESSAGE, null, IFFCallBack.ATT_PHOTO_REQUIRED);

                base64Pic = await gpsCameraDevice.TakePicture();               
                if (base64Pic == null)
                {
                    logDebug("TakePicture Second Option", logger);
                    callback.ProcessResponse(IFFCallBack.SHOW_MESSAGE, null, IFFCallBack.ATT_PHOTO_REQUIRED);
                    base64Pic = await gpsCameraDevice.TakePicture();
                };

                if (base64Pic == null)
                {
                    callback.ProcessResponse(IFFCallBack.SHOW_MESSAGE, null, IFFCallBack.ATT_PHOTO_REQUIRED);
                    return null;
                }
            }

            string text;
            // A fake location is reported to the cloud log with the reason text from the device
            // and blocks the attendance.
            if (gpsCameraDevice.IsFakeGPS(out text))
            {
                string ev = "AttFakeGPS";
                Dictionary<string, string> evp = new Dictionary<string, string>();
                evp.Add("Reason", text);
                CloudLogEvent(ev, evp);

                callback.ProcessResponse(IFFCallBack.ATT_FAKE_GPS, null, 0);
                return null;
            }
            var (latitude, longitude) = await gpsCameraDevice.GetLocation();
            // Location comes back as strings, and an empty latitude or longitude means no fix.
            if (latitude == "" || longitude == "")
            {
                callback.ProcessResponse(IFFCallBack.CANNOT_GET_LOCATION, null, 0);
                return null;
            }

            //registrar asistencia      
            Attendance at = new Attendance();
            at.person_id = person.ID;
            at.creation_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // time and creation_date share one timestamp string in "yyyy-MM-dd HH:mm:ss" form.
            at.time = at.creation_date;
            // "F" marks the record as not yet sent; SendAtt changes it to "T" once the server
            // answers.
            at.processed = "F";
            at.verification_mode_id = verify;
            at.gps_position = latitude + "," + longitude;
            at.device_id = device.ID;
            at.enterprise_id = device.enterprise_id;
            at.branch_office_id = device.branch_office_id;
            at.photo = base64Pic;

            person.update_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            MainDbModel.databaseManager.UpdatePerson(person);

            // The attendance is stored locally before any network call, so it survives a failed
            // send.
            MainDbModel.databaseManager.SaveAttendance(at);

            // The confirmation text uses Spanish formatting: the long date pattern, then a 12-hour
            // clock time with an AM/PM designator, then the identification and full name on
            // separate lines.
            string txtCulture = "es-ES";
            DateTimeFormatInfo ci = DateTimeFormatInfo.GetInstance(CultureInfo.GetCultureInfo(txtCulture));
            string laFecha = System.DateTime.Now.ToString(ci.LongDatePattern, new CultureInfo(txtCulture));
            string laHora = System.DateTime.Now.ToString("hh:mm:ss tt", new CultureInfo(txtCulture));
            string msg = laFecha + "\n" + laHora + "\nCon Identificación " + person.identification + "\n" + person.name + " " + person.last_name;

            callback.ProcessResponse(IFFCallBack.CREATION_ATT, msg, 0);
            return at;
        }

        /// <summary>
        /// Starts a session first when none is held, then asks the server whether the employee is
        /// trained; on a SUCCESS status with trained true it also calls vpTrainedCT with the stored
        /// configuration and enterprise id.
        /// </summary>
        internal async Task<JObject> isTrainedAsync(Person employ)
        {
            if (session == null || session == "")
                await startSessionAsync();
            JObject ret = await webConAsync.isTrainedAsync(
                session,
                employ.identification
            ); ;
            if (ret != null)
            {
                if (ret["status"].ToString() == "SUCCESS" && ret.Value<bool>("trained"))
                {
                    string config = getAppConfig().koalaConfiguration;
                    string enterprise = getAppConfig().koalaEnterpriseId;
                    await webConAsync.vpTrainedCT(
                        employ.device_user_id,
                        employ.code,
                        config,
                        enterprise
                    );
                }
            }
            return ret;
        }

        /// <summary>
        /// Tables are dropped and then recreated, leaving an empty schema rather than no tables.
        /// </summary>
        internal void DeleteDatabase()
        {
            MainDbModel.databaseManager.dropTables();
            MainDbModel.databaseManager.createTables();
            
        }

        #endregion Attendance Category

        #region Logs Category
        /// <summary>
        /// Sends to the cloud log only while WebConnectionBase.isLogActive is true, but forwards to
        /// the web connection every time; callers cannot await it, because it is async void.
        /// </summary>
        public async void log(String logText, Logger loggerParam = null)
        {
            if (WebConnectionBase.isLogActive())
            {
                cloudLogService.Log(logText, loggerParam);
            }
            await webConAsync.log(logText, loggerParam).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads the zipped log under "&lt;device identification&gt;_&lt;timestamp&gt;.zip" and
        /// deletes falcon.log only after the server confirms; any exception, including a missing
        /// file or device, returns false.
        /// </summary>
        public async Task<bool> logZipWeb()
        {
            try
            {
                // The log is kept until the server has it, so a failed upload loses nothing.
                var zip = compressLogs(false);


                var device = MainDbModel.databaseManager.GetFirstDevice();
                // Month, day and hour fields are not zero-padded except hour, minute and second,
                // so names vary in length.
                var fecha = DateTime.Now.ToString("yyyy-M-d-HH-mm-ss");
                var nombre = device.identification + "_" + fecha + ".zip";
                bool sent = await webConAsync.logZipWeb(zip, nombre).ConfigureAwait(false);
                if (sent)
                {
                    getLogFileName(out string logPath, out string path);
                    File.Delete(path);
                }
                return sent;
            }
            catch { }
            return false;
        }
        

        /// <summary>
        /// Same path as log: the cloud log only when logging is active, the web connection always.
        /// </summary>
        public async void logDebug(String logText, Logger loggerParam = null)
        {
            if (WebConnectionBase.isLogActive())
            {
                cloudLogService.Log(logText, loggerParam);
            }
            await webConAsync.log(logText, loggerParam).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the error level on both the cloud service and the web connection.
        /// </summary>
        public async void logError(String logText, Logger loggerParam = null)
        {
            if (WebConnectionBase.isLogActive())
            {
                cloudLogService.LogError(logText, loggerParam);
            }
            await webConAsync.logError(logText, loggerParam).ConfigureAwait(false);
        }

        public async void logTrace(String logText, Logger loggerParam = null)
        {
            if (WebConnectionBase.isLogActive())
            {
                cloudLogService.Log(logText, loggerParam);
            }
            await webConAsync.logTrace(logText, loggerParam).ConfigureAwait(false);
        }

        public async void logInfo(String logText, Logger loggerParam = null)
        {
            if (WebConnectionBase.isLogActive())
            {
                cloudLogService.LogInfo(logText, loggerParam);
            }
            await webConAsync.logInfo(logText, loggerParam).ConfigureAwait(false);
        }

        /// <summary>
        /// The "Exceptions" config value is treated as one text, and a match is any substring
        /// occurrence of compare inside it; a hit is also logged.
        /// </summary>
        public bool isKnownException(String compare)
        {
            Config config = MainDbModel.databaseManager.GetConfigParameter("Exceptions");
            if (config != null && config.value_parameter.Contains(compare))
            {
                log("isKnownException=" + compare);
                return true;
            }
            return false;
        }
        #endregion

        #region Voice Recognition
        /// <summary>
        /// Register user's voice
        /// </summary>
        /// <returns>Registred sucessfully</returns>
        /// <param name="speaker">Speaker's name</param>
        /// <param name="path">File Path</param>
        public async Task<JObject> enrollAsync(string path, string speaker)
        {
            // Uses the session field as it stands and does not start a session when none is held.
            return await webConAsync.enrollAsync(path, session, speaker);
        }

        /// <summary>
        /// Compare user's voice 
        /// </summary>
        /// <returns>Matches</returns>
        /// <param name="speaker">Speaker's name</param>
        /// <param name="path">File Path</param>
        public async Task<JObject> verifyAsync(string path, string speaker)
        {
            return await webConAsync.verifyAsync(path, session, speaker);
        }

        #endregion

        #region Start Session

        /// <summary>
        /// The cache is filled only with a non-null result, so while no config is stored, every
        /// call reads the database again and logs "appConfig Null".
        /// </summary>
        public AppConfig getAppConfig()
        {
            if (appConfig == null)
            {
                appConfig = MainDbModel.databaseManager.GetAppConfig();
            }
            if (appConfig == null)
            {
                logDebug("appConfig Null", logger);
            }
            return appConfig;
        }
        /// <summary>
        /// Reuses the held session when it is non-empty; otherwise opens one with the configuration
        /// and enterprise id from AppConfig and keeps the id for later calls.
        /// </summary>
        public async Task<string> startSessionAsync()
        {
            if (session == null || session == "")
            {
                string config = getAppConfig().koalaConfiguration;
                string enterprise = getAppConfig().koalaEnterpriseId;
                session = await webConAsync.startSessionAsync(config, enterprise);
            }
            return session;
        }
        /// <summary>
        /// Unlike startSessionAsync, this neither reads nor stores the session field.
        /// </summary>
        public async Task<string> newstartSessionAsync()
        {
            return await webConAsync.newstartSessionAsync();
        }

        /// <summary>
        /// Clears the held session after ending it, so the next startSessionAsync opens a new one;
        /// returns null in that case.
        /// </summary>
        public async Task<string> endSessionAsync()
        {
            if (session != null && session != "")
            {
                await webConAsync.endSessionAsync(session);
                session = null;
            }
            return session;
        }
        #endregion


        #region Attendance WS

        /// <summary>
        /// Needs server config, the VOICE bit set in the person's verify_permissions mask, and both
        /// Koala values present.
        /// </summary>
        public bool isVoiceEnabled(Person person)
        {
            var serverConf = isServerConfigured();
            return serverConf != null && ((person.verify_permissions & Person.VOICE) > 0) 
                && serverConf.koalaConfiguration != null && serverConf.koalaEnterpriseId != null;
        }

        /// <summary>
        /// Either the server's UpdateDB flags or the device's TransFlag can turn photo attendance
        /// on; a missing config, device or flag string counts as off.
        /// </summary>
        public bool isPhotoAttEnabled()
        {
            var serverConf = isServerConfigured();
            var device = MainDbModel.databaseManager.GetFirstDevice();
            return (serverConf?.UpdateDB?.Contains("AttPhoto")).GetValueOrDefault() || (device?.TransFlag?.Contains("AttPhoto")).GetValueOrDefault();
        }

        public bool isEnrollFaceEnabled()
        {
            return (MainDbModel.databaseManager.GetFirstDevice()?.TransFlag?.Contains("EnrollFace")).GetValueOrDefault();
        }

        public bool isAuthCellphoneEnabled()
        {
            var serverConf = isServerConfigured();
            return serverConf != null && serverConf.UpdateDB != null && serverConf.UpdateDB.Contains("CellphoneFP");
        }

        /// <summary>
        /// Reads the "NotCheckFake" flag from the server's UpdateDB text.
        /// </summary>
        public bool isNotCheckFakeEnabled()
        {
            var serverConf = isServerConfigured();
            return serverConf != null && serverConf.UpdateDB != null && serverConf.UpdateDB.Contains("NotCheckFake");
        }

        /// <summary>
        /// Besides returning the config, it points both connections at the configured server and
        /// device IP, an empty IP when no device exists; callers rely on this side effect before
        /// web calls.
        /// </summary>
        public AppConfig isServerConfigured()
        {
            AppConfig conf = getAppConfig();
            var device = MainDbModel.databaseManager.GetFirstDevice();
            var pcIp = "";
            if (device != null)
            {
                pcIp = device.ip_address;
            }            
            if (conf != null)
            {
                webCon.setServer(pcIp, conf.server);
                webConAsync.setServer(pcIp, conf.server);
                return conf;
            }
            return conf;
        }

        public string getUrlWeb()
        {
            return webCon.getUrlWeb();
        }

        /// <summary>
        /// Only when no config is stored and a device exists does it ask the server by device IP
        /// and cell phone, then builds, logs and saves a new AppConfig.
        /// </summary>
        public async Task<AppConfig> searchServerAsync(string cell_phone)
        {
            AppConfig conf = isServerConfigured();
            if (conf == null)
            {
                var device = MainDbModel.databaseManager.GetFirstDevice();
                if (device != null)
                {
                    JObject search = await webConAsync.searchServerAsync(device.ip_address, cell_phone);
                    if (search != null)
                    {
                        logDebug("searchServerAsync:" + search.ToString(), logger);
                        conf = new AppConfig();
                        conf.koalaConfiguration = search["koalaConfiguration"].ToString();
                        // The literal text "null" from the response is stored as a real null so
                        // later null checks treat the value as missing.
                        if(conf.koalaConfiguration == "null")
                        {
                            conf.koalaConfiguration = null;
                        }
                        conf.koalaEnterpriseId = search["koalaEnterpriseId"].ToString();
                        if (conf.koalaEnterpriseId == "null")
                        {
                            conf.koalaEnterpriseId = null;
                        }
                        // UpdateDB is optional in the response and stays null when absent.
                        if (search.ContainsKey("UpdateDB"))
                        {
                            conf.UpdateDB = search["UpdateDB"].ToString();
                            if (conf.UpdateDB == "null")
                            {
                                conf.UpdateDB = null;
                            }
                        }
                        
                        
                        var server = search["server"].ToString();
                        var ev = "CreateConfig";
                        Dictionary<string, string> evp = new Dictionary<string, string>();
                        evp.Add("Server", server);
                        evp.Add("UpdateDB", conf.UpdateDB);
                        CloudLogEvent(ev, evp);

                        
                        conf.server = server;

                        MainDbModel.databaseManager.SaveAppConfig(conf);
                        // Called again after saving so the new server is pushed to both
                        // connections; getAppConfig reloads it because the cache was still empty.
                        isServerConfigured();                        
                    }
                }
            }
            return conf;
        }

        /// <summary>
        /// Registers only after a server config exists, searching for one first; returns null when
        /// none can be found.
        /// </summary>
        public async Task<JObject> registerEmployAsync(string cell_phone)
        {
            var conf = await searchServerAsync(cell_phone);
            if (conf != null)
            {
                return await webConAsync.registerEmployAsync(cell_phone);
            }
            return null;
        }

        public async Task<JObject> registerCodeAsync(string cell_phone, string code, string deviceSerialNumber, int device_model)
        {
            return await webConAsync.registerCodeAsync(cell_phone, code, deviceSerialNumber, device_model);
        }

        public async Task<JObject> vpTrainedCT(string deviceUserId, string code, string config, string enterpriseId)
        {
            return await webConAsync.vpTrainedCT(deviceUserId, code, config, enterpriseId);
        }

        

        /// <summary>
        /// Sends the person's device user id and code with the attendance time, position, mode and
        /// photo, plus the device serial.
        /// </summary>
        public async Task<JObject> attRecordAsync(Person person, Attendance att, Device device, int live = 0)
        {
            return await webConAsync.attRecordAsync(person.device_user_id, person.code, 
                att.time, att.gps_position, att.verification_mode_id, device.identification, live ,att.photo);
        }

        public async Task<JObject> newVerifyAsync(string path, string session, string speaker)
        {
            return await webConAsync.newVerifyAsync(path, session, speaker);
        }        
        #endregion Attendance WS

        #region Start Session

        /// <summary>
        /// Overwrites the held session with a new one on every call, even if one already exists.
        /// </summary>
        public string startSession(string configu, string enterpriseId)
        {
            session = webCon.startSession(configu, enterpriseId);
            return session;
        }

        /// <summary>
        /// Blocking counterpart of startSessionAsync with the same reuse rule for a non-empty
        /// session.
        /// </summary>
        public string startSession()
        {
            if (session == null || session == "")
            {
                string config = getAppConfig().koalaConfiguration;
                string enterprise = getAppConfig().koalaEnterpriseId;
                session = webCon.startSession(config, enterprise);
            }
            return session;
        }

        #endregion

        #region Attendances 

        public JObject attRecord(string deviceUserId, string code, string gpsPos, int verifyMode, string deviceSerialNumber)
        {
            return webCon.attRecord(deviceUserId, code, gpsPos, verifyMode, deviceSerialNumber);
        }

        #endregion

        #region Authentication

        public JObject registerCode(string cell_phone, string code, string deviceSerialNumber, int device_model)
        {
            return webCon.registerCode(cell_phone, code, deviceSerialNumber, device_model);

        }

        public JObject registerEmploy(string cell_phone)
        {
            return webCon.registerEmploy(cell_phone);

        }

        

        #endregion

        #region End Session

        /// <summary>
        /// Blocking counterpart of endSessionAsync; clears the held session after ending it.
        /// </summary>
        public string endSession()
        {
            if (session != null && session != "")
            {
                webCon.endSession(session);
                session = null;
            }
            return session;
        }

        #endregion

        #region Voice Recognition

        /// <summary>
        /// Compare user's voice 
        /// </summary>
        /// <returns>Matches</returns>
        /// <param name="speaker">Speaker's name</param>
        /// <param name="path">File Path</param>
        public JObject verify(string path, string session, string speaker)
        {
            return webCon.verify(path, session, speaker);
        }

        /// <summary>
        /// Register user's voice
        /// </summary>
        /// <returns>Registred sucessfully</returns>
        /// <param name="speaker">Speaker's name</param>
        /// <param name="path">File Path</param>
        public JObject enroll(string path, string session, string speaker)
        {
            return webCon.enroll(path, session, speaker);
        }

        /// <summary>
        /// Uses the held session field, while verify and enroll take the session as a parameter.
        /// </summary>
        public JObject disenroll(string speaker)
        {
            return webCon.disenroll(session, speaker);
        }

        #endregion
        #region End Session
        

        /// <summary>
        /// Check if the user is trained
        /// </summary>
        /// <returns>Result</returns>
        /// <param name="session">Session.</param>
        /// <param name="speaker">Speaker.</param>
        public JObject isTrained(string session, string speaker)
        {
            return webCon.isTrained(session, speaker);
        }
        #endregion
        /// <summary>
        /// The parameter shadows the session field, so the held session is left as is; returns null
        /// when a non-empty id was ended, otherwise the id passed in.
        /// </summary>
        public string endSession(string session)
        {
            if (session != null && session != "")
            {
                webCon.endSession(session);
                session = null;
            }
            return session;
        }


    }
}
