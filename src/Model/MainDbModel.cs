/*
 * Opens the encrypted SQLite database and exposes it through the static databaseManager that the
 * DAO classes use. It also seeds missing configuration defaults and runs one-time data upgrades.
 * CreateModel must be called once before any other access. It runs each upgrade block whose
 * threshold version is later than the DBVersion stored in Config, then records the new version.
 * The upgrade helpers walk tables in pages of 50 and write rows back one by one, and executeSQL
 * logs and swallows SQL errors so that one failing statement does not stop the rest.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog; 
using Xamarin.Essentials;
using static SynchronizationProtocol.EncryptTools;

namespace Model
{
    public class MainDbModel
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by every static caller; it stays null until CreateModel runs.
        /// </summary>
        public static Database databaseManager;

        /// <summary>
        /// The single connection wrapped by databaseManager.
        /// </summary>
        static SQLiteConnection conn;
        public MainDbModel()
        {
        }

        /// <summary>
        /// version is saved as DBVersion at the end, so the next start skips the upgrades already
        /// applied.
        /// </summary>
        public static void CreateModel(string version)
        {


            // The SQLCipher provider has to be selected before the connection opens so that the
            // key can be applied.
            SQLitePCL.Batteries_V2.Init();
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlcipher());


            var sqliteFilename = "EmployDB.db3";
            // The file lives in the Library folder beside the app's Personal folder.
            string libraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "..", "Library");


            var path = Path.Combine(libraryPath, sqliteFilename);

            // Creating the folder first lets the Create flag make a new file there.
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(libraryPath);
            }

            // FullMutex plus the locking connection let several threads share this one static
            // connection. The third argument stores DateTime values as ticks.
            var connectionString = new SQLiteConnectionString(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true, "DB_KEY_PLACEHOLDER");
            conn = new SQLiteConnectionWithLock(connectionString);
            conn.Query<int>("PRAGMA key=DB_KEY_PLACEHOLDER");

            databaseManager = new Database(conn);

            // Each default is written only when absent, so values already set are never
            // overwritten; the flags use "T" or "F".
            Config cfg = databaseManager.GetConfigParameter("AttManual");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "AttManual";
                cfg.value_parameter = "F";
                databaseManager.SaveConfig(cfg);
            }

            cfg = databaseManager.GetConfigParameter("AttConcept");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "AttConcept";
                cfg.value_parameter = "F";
                databaseManager.SaveConfig(cfg);
            }

            cfg = databaseManager.GetConfigParameter("AttFingerPrint");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "AttFingerPrint";
                cfg.value_parameter = "T";
                databaseManager.SaveConfig(cfg);
            }

            cfg = databaseManager.GetConfigParameter("AttFace");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "AttFace";
                cfg.value_parameter = "F";
                databaseManager.SaveConfig(cfg);
            }

            cfg = databaseManager.GetConfigParameter("AttCard");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "AttCard";
                cfg.value_parameter = "F";
                databaseManager.SaveConfig(cfg);
            }

            cfg = databaseManager.GetConfigParameter("MaxFPPerEmployee");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "MaxFPPerEmployee";
                cfg.value_parameter = "2";
                databaseManager.SaveConfig(cfg);
            }

            
            // A value of 0 makes DeviceDBO fall back to the device's threshold and then to 5
            // minutes.
            cfg = databaseManager.GetConfigParameter("MinTimeToAccept");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "MinTimeToAccept";
                cfg.value_parameter = "0";
                databaseManager.SaveConfig(cfg);
            }

            // Four values separated by semicolons.
            cfg = databaseManager.GetConfigParameter("PageMargins");
            if (cfg == null)
            {
                cfg = new Config();
                cfg.name_parameter = "PageMargins";
                cfg.value_parameter = "0;0;0;0";
                databaseManager.SaveConfig(cfg);
            }

            

            // cfg keeps this DBVersion row until the end, where it is either saved or updated.
            cfg = databaseManager.GetConfigParameter("DBVersion");
            // On a fresh database every upgrade block runs, since each threshold is later than
            // 0.0.0.0.
            string lastDBVersion = "0.0.0.0";
            if (cfg!= null)
            {
                lastDBVersion = cfg.value_parameter;
            }

            string strSQL = "";
            if ( Utils.IsVersionLater("1.6.3.16", lastDBVersion) ) 
            {
                strSQL = "DELETE FROM FingerPrint WHERE person_id <= 0";
                // CREATE INDEX fails when the index already exists; executeSQL only logs that, so
                // the block still finishes.
                executeSQL(conn, strSQL);

                strSQL = "CREATE INDEX fp_template ON FingerPrint ( templateMD5 )";
                executeSQL(conn, strSQL);

                strSQL = "CREATE INDEX fp_person_id ON FingerPrint ( person_id )";
                executeSQL(conn, strSQL);


                strSQL = "CREATE INDEX fp_fingerid ON FingerPrint ( fingerid )";
                executeSQL(conn, strSQL);


                strSQL = "CREATE INDEX fp_processed ON FingerPrint ( processed )";
                executeSQL(conn, strSQL);


                strSQL = "CREATE INDEX p_processed ON Person ( processed )";
                executeSQL(conn, strSQL);

                strSQL = "CREATE INDEX p_identification ON Person ( identification )";
                executeSQL(conn, strSQL);

                strSQL = "CREATE INDEX p_device_user_id ON Person ( device_user_id )";
                executeSQL(conn, strSQL);


                // Uses the length of the text template, which gives a size to rows added before
                // this column was filled.
                strSQL = "UPDATE FingerPrint set size = length(template)";
                executeSQL(conn, strSQL);

                // Ejecucion 
                updateFPPersonProblems();
                // Runs after the per-person pruning above, so it hashes and flags only the rows
                // that are left.
                updateFPProblems();
            }

            if (Utils.IsVersionLater("1.7.3.18", lastDBVersion))
            {
                // Fills time_encrypted for every attendance before any device is touched.
                updateAttTimeEncoded();

                string paramStr = "";
                Config cfgEnterprise = databaseManager.GetConfigParameter("Enterprise");
                if (cfgEnterprise != null)
                {
                    // Removes a fixed host suffix so that only the leading part of the Enterprise
                    // value is kept.
                    paramStr = cfgEnterprise.value_parameter.Replace(".timeclock.example", "");
                }

                List<Device> devices = databaseManager.GetDevices().ToList();
                foreach (Device device in devices)
                {
                    // Only devices with no info receive it; an empty paramStr leaves every device
                    // unchanged.
                    if (device.info == null && paramStr.Length > 0)
                    {
                        device.info = paramStr;
                        databaseManager.UpdateDevice(device);
                    }
                }

                // Esquema
                strSQL = @"CREATE UNIQUE INDEX [unique] ON MenuService (
                            service_id,
                            menu_id
                        );
                ";
                // Prevents the same service from being linked to the same menu twice.
                executeSQL(conn, strSQL);
            }

            if (Utils.IsVersionLater("1.8.4.5", lastDBVersion))
            {
                // Rows with tmp_type 0 become type 1 in ZK format at index 0.
                strSQL = "UPDATE FingerPrint set `index` = 0, tmp_type = 1, format = 'ZK' Where tmp_type = 0 ";
                executeSQL(conn, strSQL);
                strSQL = "UPDATE Person set att_id   = 'F' Where att_id   is null ";
                executeSQL(conn, strSQL);
                strSQL = "UPDATE Person set att_card = 'F' Where att_card is null ";
                executeSQL(conn, strSQL);
            }

            if (Utils.IsVersionLater("1.8.4.6", lastDBVersion))
            {
                // Applies to every person, copying password_type into the newer field.
                strSQL = "UPDATE Person set verify_permissions = password_type ";
                executeSQL(conn, strSQL);

            }


            // Esquema y funciones en cada actualizacion
            if (cfg == null)
            {
                // The version is written only after all upgrades, so a crash partway through
                // repeats them on the next start.
                cfg = new Config();
                cfg.name_parameter = "DBVersion";
                cfg.value_parameter = version;
                databaseManager.SaveConfig(cfg);
            }
            else
            {
                cfg.value_parameter = version;
                databaseManager.UpdateConfig(cfg);
            }
        }



        /// <summary>
        /// Keeps at most two fingerprints per person. For each person it deletes every FingerPrint
        /// row with that person's ID beyond the first two ordered by fingerid, up to 1000 extra
        /// rows. Persons are read in pages of 50, and a page shorter than 50 ends the loop, so 120
        /// persons take pages of 50, 50 and 20.
        /// </summary>
        static private void updateFPPersonProblems()
        {
            int limit = 50;
            int offset = 0;
            while (true)
            {
                var persons = databaseManager.GetPersonLimit(limit, offset, "");

                // Borra huellas por empleado en exceso por demora en UPDATES
                foreach (Person person in persons)
                {
                    String strSQL = @"
                        DELETE FROM 
                        FingerPrint 
                        WHERE ID IN (SELECT ID FROM 
                            FingerPrint
                            where person_id = {0}
                            order by fingerid
                            limit 1000 offset 2)";

                    // Matches FingerPrint.person_id against Person.ID, a number formatted directly
                    // into the SQL.
                    executeSQL(databaseManager.database, String.Format(strSQL, person.ID));
                }


                // An exactly full final page costs one more read: 100 persons end on a third,
                // empty page.
                if (limit > persons.Count())
                {
                    break;
                }

                offset = offset + limit;
            }
        }


        /// <summary>
        /// Normalises fingerprint rows in pages of 50. A row whose person_id is 0 or below is
        /// deleted. Each row gets its MD5 and valid set to 1, and either its fingerid or its
        /// processed flag adjusted, before it is written back.
        /// </summary>
        static private void updateFPProblems()
        {
            int limit = 50;
            int offset = 0;
            while (true)
            {
                var fingerPrints = databaseManager.getListFingerPrint(offset, limit);
                

                foreach (FingerPrint fingerPrint in fingerPrints)
                {
                    if (fingerPrint.person_id <= 0)
                    {
                        databaseManager.DeleteFingerPrint(fingerPrint.ID);
                    }
                    fingerPrint.templateMD5 = Utils.GetMd5(fingerPrint.template);
                    // A fingerid above 9 is set to 6 and keeps its processed value, while
                    // fingerids up to 9 are marked processed "F" instead.
                    if (fingerPrint.fingerid > 9)
                    {
                        fingerPrint.fingerid = 6;
                    }
                    else {
                        fingerPrint.processed = "F";
                    }
                    fingerPrint.valid = 1;
                    databaseManager.UpdateFingerPrint(fingerPrint);
                }


                if (limit > fingerPrints.Count)
                {
                    break;
                }

                offset = offset + limit;
            }
        }

        /// <summary>
        /// Writes an AES-128 encrypted copy of each attendance's time into time_encrypted, 50
        /// records per page, using the key and IV from EncryptTools.
        /// </summary>
        static private void updateAttTimeEncoded()
        {
            int limit = 50;
            int offset = 0;
            while (true)
            {
                var atts = databaseManager.GetAttLimit(limit, offset, "");

                foreach (Attendance att in atts)
                {
                    att.time_encrypted = encryptAES128(att.time, deObfuscateStr(KEY), IV); 
                    databaseManager.UpdateAttendance(att);
                }


                if (limit > atts.Count())
                {
                    break;
                }

                offset = offset + limit;
            }
        }

        /// <summary>
        /// Runs one statement with args as bound parameters and returns the number of affected
        /// rows. A null conn falls back to databaseManager's connection. Any exception is logged
        /// and yields 0, so callers cannot tell a failure from a statement that changed no rows.
        /// </summary>
        static public int executeSQL(SQLiteConnection conn, string sql, params object[] args )
        {
            var nRow = 0;
            try
            {
                if (conn == null)
                {
                    conn = databaseManager.database;
                }
                nRow = conn.Execute(sql, args);
                FalconFacade.Instance.logInfo( " count=" + nRow + " sql=" + sql, logger);
            }
            catch (Exception ex)
            {
                logger.Error(ex, " sql=" + sql );
            }
            return nRow;
        }

        /// <summary>
        /// Logs a template error only for a nonzero ret, and adds the person's identification when
        /// the fingerprint's person_id resolves to a person.
        /// </summary>
        static public void logTemplateError(FingerPrint fp, int ret)
        {
            if ( ret == 0 )
            {
                return;
            }
            var person = databaseManager.GetPerson(fp.person_id);

            if ( person != null)
            {
                // NLog message template: the named holes take the following arguments in order as
                // structured properties.
                logger.Error("Template Problem id={id} enterprise_id={enterprise_id} fingerid={fingerid} person_id={person_id} identification={identification} ret={ret} ", fp.ID, fp.enterprise_id, fp.fingerid, fp.person_id, person.identification, ret);
            }
            else
            {
                logger.Error("Template Problem id={id} enterprise_id={enterprise_id} fingerid={fingerid} person_id={person_id} ret={ret} ", fp.ID, fp.enterprise_id, fp.fingerid, fp.person_id, ret);
            }
        }

    }
}
