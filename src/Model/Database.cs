using System;
using NLog;
using SQLite;
using SQLitePCL;
using System.Linq.Expressions;
using System.Collections.Generic;
using Linq = System.Linq.Enumerable;
using System.Linq;

namespace Model
{
    /// <summary>
    /// Data access layer for connecting to the internal SQLite database
    /// </summary>
    public class Database
    {
        #region Atributes

        /// <summary>
        /// Reference to the SQLite connection instance
        /// </summary>
        public SQLiteConnection database;
        /// <summary>
        /// The logger is shared by all instances. Several methods check its Debug level first so
        /// log strings are built only when needed.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// The lock object is static, so every Database instance shares it, even instances built on
        /// different connections. Each method that touches the connection takes it, and only one
        /// such call runs at a time across the process.
        /// </summary>
        private static object locker = new object();


        #endregion

        #region INIT

        /// <summary>
        /// Default constructor
        /// </summary>
        public Database()
        {
        }

        /// <summary>
        /// Case SQLite Database connection
        /// </summary>
        /// <param name="conn">Reference connection</param>
        public Database(SQLiteConnection conn)
        {
            database = conn;

            // The connection must be assigned before this call, since createTables uses it.
            createTables();
        }

        /// <summary>
        /// Destroy database tables
        /// </summary>
        public void dropTables()
        {
            // Only these seven tables are dropped. Menu, CalendarService, MenuService, PersonMenu,
            // Rule and ServiceReport remain. This method takes no lock.
            database.DropTable<AppConfig>();
            database.DropTable<Attendance>();
            database.DropTable<Concept>();
            database.DropTable<Config>();
            database.DropTable<Device>();
            database.DropTable<FingerPrint>();
            database.DropTable<Person>();
        }

        /// <summary>
        /// Initializing connection to database
        /// </summary>
        public void createTables()
        {

            // CreateTable creates each table only if it does not already exist, so this runs on
            // every construction without losing data.
            database.CreateTable<AppConfig>();
            database.CreateTable<Menu>();
            database.CreateTable<CalendarService>();
            database.CreateTable<MenuService>();
            database.CreateTable<PersonMenu>();
            database.CreateTable<Rule>();

            database.CreateTable<Concept>();
            database.CreateTable<Config>();
            database.CreateTable<Device>();
            database.CreateTable<Attendance>();
            database.CreateTable<Person>();
            database.CreateTable<FingerPrint>();
            database.CreateTable<ServiceReport>();
        }

        /// <summary>
        /// The menu is cached on the Person. A lookup that finds nothing leaves Menu null, so the
        /// next call queries again. The cached value is not refreshed if menu_id later changes.
        /// </summary>
        public Menu getMenu(Person person)
        {
            lock (locker)
            {
                if (person.Menu == null)
                {
                    var menu = database.Table<Menu>().FirstOrDefault(x => x.ID == person.menu_id);
                    person.Menu = menu;
                }

                return person.Menu;
            }

        }


        #endregion

        #region Finger Prints

        /// <summary>
        /// Insert a new record into the FingerPrint table
        /// </summary>
        /// <param name="item">FingerPrint object</param>
        /// <returns>Number of rows added to the table</returns>
        public int SaveFingerPrint(FingerPrint item)
        {
            lock (locker)
            {
                // The returned value is item.ID as it stands after Insert, not a row count.
                database.Insert(item);

                FalconFacade.Instance.logDebug("SaveFingerPrint:" + item, logger);

                return item.ID;

            }
        }

        /// <summary>
        /// Update FingerPrint record
        /// </summary>
        /// <param name="item">FingerPrint object</param>
        /// <returns>Number of rows added to the table</returns>
        public int UpdateFingerPrint(FingerPrint item)
        {
            lock (locker)
            {
                database.Update(item);
                FalconFacade.Instance.logDebug("UpdateFingerPrint:" + item, logger);

                return item.ID;

            }
        }

        /// <summary>
        /// Delete an object FingerPrint
        /// </summary>
        /// <param name="id">Identification of the object FingerPrint</param>
        /// <returns>Returns the number of lines affected</returns>
        public int DeleteFingerPrint(int id)
        {
            lock (locker)
            {
                return database.Delete<FingerPrint>(id);
            }
        }

        /// <summary>
        /// Remove fingerprint from a person
        /// </summary>
        /// <param name="item">Person object</param>
        /// <returns>Returns the rows removed</returns>
        public IEnumerable<FingerPrint> DeleteFingerPrintPerson(Person item)
        {
            lock (locker)
            {
                // Every fingerprint of the person is removed whatever its processed value. A
                // DELETE yields no result rows, so the returned list is empty.
                return database.Query<FingerPrint>("Delete From FingerPrint Where FingerPrint.person_id = " + item.ID);

            }
        }

        /// <summary>
        /// Load a person's finger print from the database
        /// </summary>
        /// <param name="person_id">Person identification</param>
        /// <param name="fingerID">Finger print id</param>
        /// <param name="tmp_type">tmp_type</param>
        /// <param name="index">Second index, 0 by default</param>
        /// <returns>FingerPrint object</returns>
        public FingerPrint loadFP(int person_id, int fingerID, int tmp_type, int index = 0)
        {
            lock (locker)
            {
                // A fingerprint is identified by person, finger, template type and index together.
                // Index defaults to 0.
                return database.Table<FingerPrint>().Where(x => x.person_id == person_id && x.fingerid == fingerID && x.tmp_type == tmp_type && x.index == index).FirstOrDefault();
            }
        }

        /// <summary>
        /// Load a FingerPrint by template MD5
        /// </summary>
        /// <param name="templateMD5">Template MD5</param>
        /// <returns>FingerPrint object</returns>
        public FingerPrint loadFPFromTemplate(string templateMD5)
        {
            lock (locker)
            {
                return database.Table<FingerPrint>().Where(x => x.templateMD5 == templateMD5).FirstOrDefault();

            }
        }

        /// <summary>
        /// Returns the fingerprints from the database by person's identification
        /// </summary>
        /// <param name="personId">Person Id</param>
        /// <returns>FingerPrint Object</returns>
        public IEnumerable<FingerPrint> GetFingerPrintByPersonId(int personId)
        {
            lock (locker)
            {
                var list = from i in database.Table<FingerPrint>() where i.person_id == personId select (i);
                // ToList runs the query while the lock is held. Returning the unevaluated query
                // would execute it later, outside the lock.
                return list.ToList();

            }
        }

        /// <summary>
        /// Returns all FingerPrints from the database
        /// </summary>
        /// <returns>List with all FingerPrints</returns>
        public IEnumerable<FingerPrint> GetFingerPrint()
        {
            lock (locker)
            {
                var list = from i in database.Table<FingerPrint>() select (i);
                return list.ToList();

            }
        }

        /// <summary>
        /// Get a return FingerPrint by its ID
        /// </summary>
        /// <param name="id">FingerPrint ID</param>
        /// <returns>Finger FingerPrint object</returns>
        public FingerPrint GetFingerPrint(int id)
        {
            lock (locker)
            {
                return database.Table<FingerPrint>().Where(x => x.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the amount of fingerprints a person has in the database
        /// </summary>
        /// <param name="person_id">ID Person</param>
        /// <returns>Quantity int</returns>
        public int GetFingerPrintCount(int person_id)
        {
            lock (locker)
            {
                return database.Table<FingerPrint>().Where(x => x.person_id == person_id).Count();

            }
        }
        #endregion

        #region Concept

        /// <summary>
        /// Insert a new concept entry
        /// </summary>
        /// <param name="item">Concept object</param>
        /// <returns></returns>
        public int SaveConcept(Concept item)
        {
            // This log runs before the insert and outside the lock, so it shows the ID the caller
            // passed in.
            FalconFacade.Instance.logDebug("SaveConcept:" + item.ID, logger);

            lock (locker)
            {

                database.Insert(item);
            }

            return item.ID;
        }

        /// <summary>
        /// Update object Concept
        /// </summary>
        /// <param name="item">Concept object</param>
        /// <returns>Returns the lines affected</returns>
        public int UpdateConcept(Concept item)
        {
            FalconFacade.Instance.logDebug("UpdateConcept:" + item.ID, logger);

            lock (locker)
            {
                database.Update(item);
            }

            return item.ID;
        }

        /// <summary>
        /// Delete a Concept
        /// </summary>
        /// <param name="id">Concept ID</param>
        /// <returns>The number of rows affected</returns>
        public int DeleteConcept(int id)
        {
            lock (locker)
            {
                return database.Delete<Concept>(id);
            }
        }

        /// <summary>
        /// Load a concept
        /// </summary>
        /// <param name="name">Name of Concept</param>
        /// <returns>Concept object</returns>
        public Concept GetConcept(string name)
        {
            lock (locker)
            {
                return database.Table<Concept>().Where(x => x.name == name).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns a list with all concepts saved in the database
        /// </summary>
        /// <returns>Concept object list</returns>
        public IEnumerable<Concept> GetConcepts()
        {
            lock (locker)
            {
                var list = from i in database.Table<Concept>() select (i);
                return list.ToList();

            }
        }

        #endregion

        #region Core
        /// <summary>
        /// Insert a new value for the table db
        /// </summary>
        ///<param name="item">Database Object</param>
        /// <returns>Number of rows added to the table</returns>
        public  int Insert(NAIBase item)
        {
            lock (locker)
            {
                var tableName = item.GetType().Name;
                // The table name is the runtime class name, so this relies on each NAIBase
                // subclass being stored in a table named after its class. The existence check and
                // the write both run inside one lock, so no other call through this class can slip
                // between them. This overload returns the affected row count, while the Save*
                // methods return item.ID.
                var exist = database.ExecuteScalar<bool>("SELECT EXISTS(SELECT 1 FROM " + tableName + " WHERE ID=?)", item.ID);
                if (!exist)
                {
                    FalconFacade.Instance.logDebug("Insert:" + item.ID, logger);
                    return database.Insert(item);
                }
                else
                {
                    FalconFacade.Instance.logDebug("Update:" + item.ID, logger);
                    return database.Update(item);
                }
            }
        }

        /// <summary>
        /// Delete an item from the DB
        /// </summary>
        public int Delete(object item)
        {
            lock (locker)
            {
                return database.Delete(item);
            }
        }

        /// <summary>
        /// Insert a new value for the table db
        /// </summary>
        ///<param name="item">Database Object</param>
        public void Insert(object item)
        {
            // Overload resolution depends on the argument's compile-time type. A variable typed as
            // NAIBase picks Insert(NAIBase), which inserts or updates. The same object held in an
            // object-typed variable picks this overload, which always inserts.
            lock (locker)
                database.Insert(item);
        }

        /// <summary>
        /// Update record from table db
        /// </summary>
        ///<param name="item">Database Object</param>
        public void Update(object item)
        {
            lock (locker)
                database.Update(item);
        }
        #endregion

        #region Config

        /// <summary>
        /// Insert a new record into the Config table
        /// </summary>
        /// <param name="item">Config object</param>
        /// <returns>NUmber of rows added to the table</returns>
        public int SaveConfig(Config item)
        {
            FalconFacade.Instance.logDebug("SaveConfig:" + item.ID, logger);
            lock (locker)
            {
                database.Insert(item);
                return item.ID;
            }
        }

        /// <summary>
        /// Update object Config
        /// </summary>
        /// <param name="item">Config object</param>
        /// <returns>Returns the lines affected</returns>
        public int UpdateConfig(Config item)
        {
            FalconFacade.Instance.logDebug("UpdateConfig:" + item.ID, logger);
            lock (locker)
            {
                database.Update(item);
                return item.ID;
            }
        }

        /// <summary>
        /// Delete a configuration
        /// </summary>
        /// <param name="id">ID Config</param>
        /// <returns>The number of rows affected</returns>
        public int DeleteConfig(int id)
        {
            lock (locker)
            {
                return database.Delete<Config>(id);
            }
        }

        /// <summary>
        /// Load a configuration
        /// </summary>
        /// <param name="id">Configuration Id</param>
        /// <returns>Config object</returns>
        public Config GetConfig(int id)
        {
            lock (locker)
            {
                var config = database.Table<Config>().Where(x => x.ID == id).FirstOrDefault();
                return config;
            }
        }

        /// <summary>
        /// Load a configuration for a parameter by string Name parameter
        /// </summary>
        /// <param name="nameParameter"> string nameParameter</param>
        /// <returns>Config object</returns>
        public Config GetConfigParameter(string nameParameter)
        {
            lock (locker)
            {
                return database.Table<Config>().Where(x => x.name_parameter == nameParameter).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the value of a configuration by name
        /// </summary>
        /// <param name="nameParameter">Parameter name</param>
        /// <param name="defaultValue">Value to be returned in case the parameter does not exist</param>
        /// <returns>Configuration value</returns>
        public string GetConfigParemeterValue(string nameParameter, string defaultValue)
        {
            var config = GetConfigParameter(nameParameter);
            // The default is returned when the row is missing and also when its value is null. An
            // empty string is returned as stored.
            if (config != null && config.value_parameter != null)
            {
                return config.value_parameter;
            }
            return defaultValue;

        }

        #endregion

        #region Person

        /// <summary>
        /// Insert a new record into the Person table
        /// </summary>
        /// <param name="item">Person object</param>
        /// <returns>Number of rows added to the table</returns>
        public int SavePerson(Person item)
        {
            // A null att_card or att_id is stored as "F", so rows written through SavePerson and
            // UpdatePerson never hold null there. The caller's object is changed before the lock
            // is taken.
            if ( item.att_card == null )
            {
                item.att_card = "F";
            }

            if ( item.att_id == null )
            {
                item.att_id = "F";
            }

            
            lock (locker)
            {
                database.Insert(item);
                FalconFacade.Instance.logDebug("SavePerson:" + item, logger);

                return item.ID;

            }
        }

        /// <summary>
        /// Update a Person's record
        /// </summary>
        /// <param name="item">Person object</param>
        /// <returns>Number of rows added to the table</returns>
        public int UpdatePerson(Person item)
        {
            // This applies the same null-to-"F" rule as SavePerson, so an update cannot write a
            // null back.
            if (item.att_card == null)
            {
                item.att_card = "F";
            }

            if (item.att_id == null)
            {
                item.att_id = "F";
            }

            lock (locker)
            {
                database.Update(item);
                FalconFacade.Instance.logDebug("UpdatePerson:" + item, logger);
                return item.ID;

            }
        }

        /// <summary>
        /// Delete an object Person
        /// </summary>
        /// <param name="id">ID Person</param>
        /// <returns>Returns the number of lines affected</returns>
        public int DeletePerson(int id)
        {
            FalconFacade.Instance.logDebug("DeletePerson:" + id, logger);
            lock (locker)
            {
                return database.Delete<Person>(id);

            }
        }

        /// <summary>
        /// Search person by Finger Print I
        /// </summary>
        /// <param name="fp"></param>
        /// <returns></returns>
        public Person GetPersonFromFingerPrint(FingerPrint fp)
        {
            lock (locker)
            {
                // fp.person_id is matched against Person.ID, not against the Person.person_id
                // column that loadPerson uses.
                var person = database.Table<Person>().Where(x => x.ID == fp.person_id).FirstOrDefault();
                return person;

            }
        }

        /// <summary>
        /// Bring everyone from DB
        /// </summary>
        /// <returns></returns>
        public List<Person> GetPerson()
        {
            lock (locker)
            {
                var list = from i in database.Table<Person>() select (i);
                return list.ToList();

            }
        }

        public IEnumerable<Person> GetPersonLimit(int MaxRecords = 10, int PageOffset = 0, string Where = "")
        {
            lock(locker)
            {
                
                
                // Where is placed before LIMIT exactly as given, so the caller must include the
                // WHERE keyword. An empty Where gives no filter. PageOffset counts rows, not
                // pages. For example, MaxRecords=10, PageOffset=20 and Where="WHERE processed='T'"
                // give "Select * From Person WHERE processed='T' LIMIT 10 OFFSET 20".
                string sql = string.Format("Select * From Person {2} LIMIT {0} OFFSET {1}", MaxRecords, PageOffset, Where);

                var data = database.Query<Person>(sql);

                FalconFacade.Instance.logDebug(string.Format("sql: {0} count:{1} ", sql, data.Count()), logger);

                return data;
            }
        }

        public IEnumerable<Attendance> GetAttLimit(int MaxRecords = 10, int PageOffset = 0, string Where = "")
        {
            lock (locker)
            {


                string sql = string.Format("Select * From Attendance {2} LIMIT {0} OFFSET {1}", MaxRecords, PageOffset, Where);

                var data = database.Query<Attendance>(sql);

                FalconFacade.Instance.logDebug(string.Format("sql: {0} count:{1} ", sql, data.Count()), logger);

                return data;
            }
        }

        /// <summary>
        /// Generic function to search for a record
        /// </summary>
        /// <typeparam name="T">template to be returned</typeparam>
        /// <param name="predExpr">search conditions</param>
        /// <param name="start">Skip (0 if not set)</param>
        /// <param name="limit">Take (entire collection if not set)</param>
        /// <param name="orderDesc">desc sorting (default none)</param>
        /// <returns></returns>
        public List<T> GetResult<T>(Expression<Func<T, bool>> predExpr, int? start = null, int? limit = null, Expression<Func<T, string>> orderDesc = null) where T : new()
        {
            lock (locker)
            {
                var startTime = DateTime.Now;
                // The predicate is translated to SQL, so it must use only expressions the SQLite
                // library can translate. ToList below runs the query inside the lock.
                var result = database.Table<T>().Where(predExpr);
                if (start != null) result = result.Skip(start.Value);
                if (limit != null) result = result.Take(limit.Value);
                if ( orderDesc != null)
                {
                    result = result.OrderByDescending(orderDesc);
                }

                var reterno = result.ToList();
                
                // The table name and predicate text are built only when Debug is enabled.
                if (logger.IsEnabled(LogLevel.Debug) )
                {
                    var table = typeof(T).Name;
                    // The elapsed time covers query execution and materialisation. It uses
                    // wall-clock DateTime.Now, so its resolution is limited.
                    var elapsed = (DateTime.Now - startTime).TotalMilliseconds;
                    FalconFacade.Instance.logDebug(string.Format("sql: tableName:{0} count:{1} elapsed:{2} exp:{3}", table, reterno.Count, elapsed, predExpr.ToString()), logger);
                }
                return reterno;
            }
        }


        /// <summary>
        /// Execute SQL
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query"></param>
        /// <returns></returns>
        public List<T> GetResult<T>(string query, params object[] args) where T : new()
        {
            lock (locker)
            {
                var start = DateTime.Now;
                var reterno = database.Query<T>(query, args);
                if (logger.IsEnabled(LogLevel.Debug))
                {

                    var elapsed = (DateTime.Now - start).TotalMilliseconds;

                    object[] pars = new object[] { query, reterno.Count, elapsed };

                    string qargs = "";
                    // Positions 0 to 2 of pars hold query, count and elapsed, so the placeholders
                    // for args start at 3. With two args the message template ends " :{3} :{4}",
                    // matching pars.Concat(args).
                    for (int i = 3; i < 3 + args.Length; i++)
                    {
                        qargs += " :{" + i + "}";
                    }
                    logger.Debug("sql: {0} count:{1} elapsed:{2}" + qargs, pars.Concat(args).ToArray());
                }
                return reterno;
            }
        }

        public T GetFromId<T>(int id) where T : new()
        {
            lock (locker)
            {
                var tableName = typeof(T).Name;
                // FirstOrDefault gives default(T) when no row has that ID, which is null for
                // reference types. The table name comes from the type name, as in Insert(NAIBase).
                return database.Query<T>("select * from " + tableName + " where ID = ?", id).FirstOrDefault();
            }
        }

        public int GetCount(string query)
        {

            DateTime start = DateTime.Now;
            int result;
            lock (locker)
            {
                // The query must return a single integer value. Logging happens after the lock is
                // released.
                result = database.ExecuteScalar<int>(query);
            }
            if (logger.IsEnabled(LogLevel.Debug))
            {
                double elapsed = (DateTime.Now - start).TotalMilliseconds;
                FalconFacade.Instance.logDebug("GetCount " + query + " ret=" + result + " elapsed=" + elapsed, logger);
            }
            return result;
        }

        public int GetCount<T>(string query, string where = null, params object[] args)
        {
            int result = 0;
            DateTime start = DateTime.Now;
            lock (locker)
            {
                // There are two modes. When query is given, where is appended verbatim, so the
                // caller supplies any spacing and keyword. When query is null, a COUNT(*) over the
                // table named after T is built and " WHERE " is added before where. For example,
                // T=Attendance, where="processed = ?", args={"T"} run "SELECT COUNT(*) FROM
                // Attendance WHERE processed = ?".
                if (query != null)
                {
                    if (where != null)
                    {
                        query += where;
                    }
                    result = database.ExecuteScalar<int>(query, args);
                } else
                {
                    var tableName = typeof(T).Name;
                    query = "SELECT COUNT(*) FROM " + tableName;
                    if (where != null)
                    {
                        query = query + " WHERE " + where;
                    }
                    result = database.ExecuteScalar<int>(query, args);
                }
            }
            if (logger.IsEnabled(LogLevel.Debug))
            {
                double elapsed = (DateTime.Now - start).TotalMilliseconds;
                string qargs = "";
                // Only args is passed to logger.Debug here, so the placeholders start at 0.
                for (int i = 0; i < args.Length; i++)
                {
                    qargs += " :{" + i + "}";
                }
                logger.Debug("GetCount " + query + " ret=" + result + " elapsed=" + elapsed + qargs, args);
            }

            return result;
        }

        /// <summary>
        /// Query count for generics
        /// </summary>
        /// <typeparam name="T">template to be returned</typeparam>
        /// <returns></returns>
        public int GetCount<T>() where T : new()
        {
            lock (locker)
            {
                var start = DateTime.Now;
                var reterno = database.Table<T>().Count();
                if (logger.IsDebugEnabled)
                {
                    var table = typeof(T).Name;
                    var elapsed = (DateTime.Now - start).TotalMilliseconds;
                    FalconFacade.Instance.logDebug("GetCount " + table + " ret=" + reterno + " elapsed=" + elapsed, logger);
                }
                return reterno;
            }
        }


        /// <summary>
        /// Generic query function for count
        /// </summary>
        /// <typeparam name="T">template to be returned</typeparam>
        /// <param name="predExpr">search conditions</param>
        /// <returns></returns>
        public int GetCount<T>(Expression<Func<T, bool>> predExpr) where T : new()
        {
            lock (locker)
            {
                var start = DateTime.Now;
                var reterno = database.Table<T>().Count(predExpr);
                if (logger.IsDebugEnabled)
                {
                    var table = typeof(T).Name;
                    var elapsed = (DateTime.Now - start).TotalMilliseconds;
                    FalconFacade.Instance.logDebug("GetCount " + table + " " + predExpr.ToString() + " ret =" + reterno + " elapsed=" + elapsed, logger);
                }
                return reterno;
            }
        }

        /// <summary>
        /// Generic function for deleting
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public int Delete<T>() where T : new()
        {
            lock (locker)
            {
                var start = DateTime.Now;
                // DeleteAll removes every row but keeps the table. The return value is the number
                // of rows removed.
                var reterno = database.DeleteAll<T>();
                if (logger.IsDebugEnabled)
                {
                    var table = typeof(T).Name;
                    var elapsed = (DateTime.Now - start).TotalMilliseconds;
                    FalconFacade.Instance.logDebug("Delete " + table + " ret =" + reterno + " elapsed=" + elapsed, logger);
                }
                return reterno;
            }
        }

        /// <summary>
        /// Generic function to delete
        /// </summary>
        /// <typeparam name="T">template to be returned</typeparam>
        /// <param name="predExpr">search conditions</param>
        /// <returns></returns>
        public int Delete<T>(Expression<Func<T, bool>> predExpr) where T : new()
        {
            lock (locker)
            {
                var start = DateTime.Now;
                var reterno = database.Table<T>().Delete(predExpr);
                if (logger.IsDebugEnabled)
                {
                    var table = typeof(T).Name;
                    var elapsed = (DateTime.Now - start).TotalMilliseconds;
                    FalconFacade.Instance.logDebug("Delete " + table + " " + predExpr.ToString() + " ret =" + reterno + " elapsed=" + elapsed, logger);
                }
                return reterno;
            }
        }

        #endregion


        /// <summary>
        /// Researching a person by his identifier
        /// </summary>
        /// <param name="id">Person Id</param>
        /// <returns>Person object</returns>
        public Person GetPerson(int id)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Search a person by card
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public Person GetPersonByCard(string card)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.card == card).FirstOrDefault();
            }
        }

        public Person GetPerson(string identification)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.identification == identification).FirstOrDefault();
            }
        }

        /// <summary>
        /// Load the Person
        /// </summary>
        /// <param name="PIN">PIN Person</param>
        /// <param name="person_id">Person ID</param>
        /// <returns>Person object</returns>
        public Person loadPerson(string PIN, int person_id)
        {
            // A non-empty PIN takes precedence and is matched against device_user_id; person_id is
            // then ignored. Only when PIN is null or empty is person_id used, matched against the
            // Person.person_id column. When both are empty or zero the result is null and no query
            // runs.
            if (PIN != null && PIN.Length > 0)
            {
                lock (locker)
                {
                    return database.Table<Person>().Where(x => x.device_user_id == PIN).FirstOrDefault();
                }
            }
            else if (person_id != 0)
            {
                lock (locker)
                {
                    // This matches the Person.person_id column, not the primary key ID.
                    return database.Table<Person>().Where(x => x.person_id == person_id).FirstOrDefault();
                }
            }
            else
            {
                return null;
            }
        }

        #region Attendance

        /// <summary>
        /// Insert a new record into the table Attendance
        /// </summary>
        /// <param name="item">Attendance object</param>
        /// <returns>Number of rows added to the table</returns>
        public int SaveAttendance(Attendance item)
        {
            lock (locker)
            {

                database.Insert(item);

                FalconFacade.Instance.logDebug("SaveAttendance:" + item + " person_id=" + item.person_id + " time=" + item.time, logger);


                return item.ID;
            }
        }

        /// <summary>
        /// Update Attendance record
        /// </summary>
        /// <param name="item">Attendance object</param>
        /// <returns>Number of rows added to the table</returns>
        public int UpdateAttendance(Attendance item)
        {
            lock (locker)
            {
                database.Update(item);
                FalconFacade.Instance.logDebug("UpdateAttendance:" + item, logger);

                return item.ID;

            }
        }

        /// <summary>
        /// Delete an Attendance object
        /// </summary>
        /// <param name="id">Attendance ID</param>
        /// <returns>Returns the number of lines affected</returns>
        public int DeleteAttendance(int id)
        {
            lock (locker)
            {
                return database.Delete<Attendance>(id);
            }
        }

        /// <summary>
        /// Removes attendance of a person from the database
        /// </summary>
        /// <param name="item">Person object</param>
        /// <returns>The Attendance object</returns>
        public IEnumerable<Attendance> DeleteAttendancesPerson(Person item)
        {
            lock (locker)
            {
                // Only rows whose processed value is 'T' are removed; the person's other
                // attendances stay.
                return database.Query<Attendance>("Delete From Attendance Where Attendance.person_id = " + item.ID + " AND Attendance.processed = 'T' ");
            }
        }

        /// <summary>
        /// Gets current time in milliseconds
        /// </summary>
        /// <returns>Time in milliseconds</returns>
        private long GetTime()
        {
            // The 1970 origin has an unspecified Kind and is treated as UTC in the subtraction.
            // Adding 0.5 before Floor rounds to the nearest millisecond, so 1234.6 ms becomes
            // 1235.
            DateTime originNet = new DateTime(1970, 1, 1);
            TimeSpan diff = (DateTime.Now.ToUniversalTime() - originNet);
            return Convert.ToInt64(Math.Floor(diff.TotalMilliseconds + 0.5));
        }

        /// <summary>
        /// Sets the processed attribute to all FingerPrint
        /// </summary>
        /// <param name="processedStatus">Status</param>
        /// <returns>List Finger Print</returns>
        public IEnumerable<FingerPrint> setAllProcessedFinger(string processedStatus)
        {
            // Every row is updated, with no filter. The returned list is empty because UPDATE
            // yields no rows.
            string strSQL = "UPDATE FingerPrint SET processed = ?";
            lock (locker)
            {
                return database.Query<FingerPrint>(strSQL, processedStatus);
            }
        }

        /// <summary>
        /// Sets the processed attribute to all Person
        /// </summary>
        /// <param name="processedStatus">Status</param>
        /// <returns>List Person</returns>
        public IEnumerable<Person> setAllProcessedPerson(string processedStatus)
        {
            string strSQL = "UPDATE Person SET processed = ?";
            lock (locker)
            {
                return database.Query<Person>(strSQL, processedStatus);
            }
        }

        /// <summary>
        /// Sets the processed attribute for all attendance records
        /// </summary>
        /// <param name="processedStatus">Status</param>
        /// <returns>List Attendance</returns>
        public IEnumerable<Attendance> setAllProcessedAtt(string processedStatus)
        {
            string strSQL = "UPDATE Attendance SET processed = ?";
            lock (locker)
            {
                return database.Query<Attendance>(strSQL, processedStatus);
            }
        }

        /// <summary>
        /// Returns all attendance records
        /// </summary>
        /// <returns>Attendance list</returns>
        public IEnumerable<Attendance> GetAttendance()
        {
            lock (locker)
            {
                var list = from i in database.Table<Attendance>() select (i);
                return list.ToList();

            }
        }

        /// <summary>
        /// Load an attendance by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Attendance GetAttendance(int id)
        {
            lock (locker)
            {
                return database.Table<Attendance>().Where(x => x.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Search a list of fingerprint to be sent to the server
        /// </summary>
        /// <param name="page">Offset of the first record</param>
        /// <param name="sizeBunch">Amount of fingerprint record per request</param>
        /// <returns>FingerPrint list</returns>
        public List<FingerPrint> getListFingerPrintNotProcessed(int page, int sizeBunch)
        {
            lock (locker)
            {
                // In "limit a,b" SQLite reads the first number as the row offset and the second as
                // the count. For example, page=200 and sizeBunch=100 return the 201st to 300th
                // matching rows. The "is null" test is needed because "!= 'T'" is not true for
                // NULL in SQL, so rows with no processed value would otherwise be left out.
                return database.Query<FingerPrint>("Select * From FingerPrint  Where FingerPrint.processed != 'T'  OR FingerPrint.processed is null limit " + page + "," + sizeBunch);

            }
        }

        public List<FingerPrint> getListFingerPrint(int page, int sizeBunch)
        {
            lock (locker)
            {
                return database.Query<FingerPrint>("Select * From FingerPrint  limit " + page + "," + sizeBunch);

            }
        }

        /// <summary>
        /// Search a list of people to be sent to the server
        /// </summary>
        /// <param name="page">Offset of the first record</param>
        /// <param name="sizeBunch">Amount of registered people per request</param>
        /// <returns>Person list</returns>
        public List<Person> getListPersonNotProcessed(int page, int sizeBunch)
        {
            lock (locker)
            {
                return database.Query<Person>("Select * From Person Where Person.processed != 'T' OR Person.processed is null limit " + page + "," + sizeBunch);
            }
        }

        /// <summary>
        /// Search the list of attendance to be sent to the server today available in the group
        /// </summary>
        /// <param name="date">Date</param>
        /// <returns>List Attendance</returns>
        public List<Attendance> getListAttendanceToday(string date)
        {
            lock (locker)
            {
                // The date is passed as a parameter but wrapped in % on both sides, so it matches
                // anywhere inside creation_date. Any % or _ in date also act as LIKE wildcards.
                return database.Query<Attendance>("Select * From Attendance Where Attendance.creation_date  LIKE ?", "%" + date + "%");
            }
        }

        /// <summary>
        /// Search for all attendance records to be sent to the server that are in progress
        /// </summary>
        /// <param name="deviceObj">Device object</param>
        /// <returns>List Attendance</returns>
        public List<Attendance> getListAttendanceNotProcessed(Device deviceObj)
        {
            lock (locker)
            {
                return database.Table<Attendance>().Where(
                    x => x.processed != "T" && x.device_id == deviceObj.ID
                    ).OrderBy(x => x.person_id)
                        .OrderBy(x => x.time)
                        .ToList();
            }
        }



        #endregion

        #region Device

        /// <summary>
        /// Insert a new record into the Device table
        /// </summary>
        /// <param name="item">Device object</param>
        /// <returns>Number of rows added to the table</returns>
        public int SaveDevice(Device item)
        {
            // This logs the ID held before the insert.
            FalconFacade.Instance.logDebug("SaveDevice:" + item.ID, logger);
            lock (locker)
            {
                database.Insert(item);
                return item.ID;
            }
        }

        /// <summary>
        /// Update object Device
        /// </summary>
        /// <param name="item">Device object</param>
        /// <returns>Returns the lines affected</returns>
        public int UpdateDevice(Device item)
        {
            FalconFacade.Instance.logDebug("UpdateDevice:" + item.ID, logger);
            lock (locker)
            {
                database.Update(item);
                return item.ID;
            }
        }

        /// <summary>
        /// Delete an object Device
        /// </summary>
        /// <param name="id">Identification of the Device object</param>
        /// <returns>Returns the number of lines affected</returns>
        public int DeleteDevice(int id)
        {
            lock (locker)
            {
                return database.Delete<Device>(id);
            }
        }

        /// <summary>
        /// Returns all saved devices
        /// </summary>
        /// <returns>Device list</returns>
        public IEnumerable<Device> GetDevices()
        {
            lock (locker)
            {
                var list = from i in database.Table<Device>() select (i);
                return list.ToList();

            }
        }

        /// <summary>
        /// Returns the first configuration rule saved in the database
        /// </summary>
        /// <returns>Rule device</returns>
        public Rule GetRule()
        {
            lock (locker)
            {
                // With no ordering this is the first row the table yields, or null when the table
                // is empty.
                var rule = database.Table<Rule>().FirstOrDefault();
                return rule;

            }
        }


        /// <summary>
        /// Retrieves a device by its ID
        /// </summary>
        /// <param name="id">Device id</param>
        /// <returns>Device object</returns>
        public Device GetDevice(int id)
        {
            lock (locker)
            {
                return database.Table<Device>().Where(x => x.ID == id).FirstOrDefault();

            }
        }

        /// <summary>
        /// Returns a device by its Identification
        /// </summary>
        /// <param name="identification">Identification device</param>
        /// <returns>Device object</returns>
        public Device GetDevice(string identification)
        {
            lock (locker)
            {
                return database.Table<Device>().Where(x => x.identification == identification).FirstOrDefault();

            }
        }

        #endregion

        #region Schedule

        /// <summary>
        /// Load a Menu objet
        /// </summary>
        /// <param name="id">Menu ID</param>
        /// <returns>Menu object</returns>
        public Menu GetMenu(int id)
        {
            lock (locker)
            {
                return database.Table<Menu>().Where(x => x.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Remove a service from a menu
        /// </summary>
        /// <param name="menuService">MenuService object</param>
        /// <returns>Number of rows affected</returns>
        public int DeleteMenuService(MenuService menuService)
        {
            lock (locker)
            {
                // Execute is used because the row is identified by the service_id and menu_id
                // pair, not by a primary key. Every row with that pair is removed, and ret is the
                // number removed.
                var ret = database.Execute("Delete From MenuService Where service_id = ? AND menu_id = ? ", menuService.service_id, menuService.menu_id);
                FalconFacade.Instance.logDebug("DeleteMenuService: ret=" + ret, logger);
                return ret;
            }
        }

        /// <summary>
        /// Load a CalendarService object
        /// </summary>
        /// <param name="id">CalendarService ID</param>
        /// <returns>CalendarService object</returns>
        public CalendarService GetCalendarService(int id)
        {
            lock (locker)
            {
                return database.Table<CalendarService>().Where(x => x.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Load a PersonMenu
        /// </summary>
        /// <param name="id">ID PersonMenu</param>
        /// <returns>PersonMenu object</returns>
        public PersonMenu GetPersonMenu(int id)
        {
            lock (locker)
            {
                var personMenu = database.Table<PersonMenu>().Where(x => x.ID == id).FirstOrDefault();
                return personMenu;
            }
        }

        /// <summary>
        /// Load the last attendance of a person
        /// </summary>
        /// <param name="person">Person Object</param>
        /// <param name="since"></param>
        /// <returns></returns>
        public Attendance GetLastAtt(Person person, DateTime since)
        {

            lock (locker)
            {


                string query = @"
				    SELECT att.*
				    FROM Attendance att
				    WHERE att.person_id = ?
                        AND att.time < ?
					    ORDER BY att.time DESC
					    LIMIT 1 OFFSET 0
			        ";

                // The shared static locker is still held during this call. Monitor locks are
                // re-entrant on the same thread, so if that manager is a Database the nested lock
                // does not block. Only attendances strictly earlier than since are considered,
                // newest first.
                var result = MainDbModel.databaseManager.GetResult<Attendance>(query, person.ID, since);

                // The query has LIMIT 1, so the loop returns the single row if there is one.
                // Otherwise it falls through to null.
                foreach (var item in result)
                {
                    return item;
                }

                return null;



            }
        }

        #endregion

        #region Employs


        /// <summary>
        /// Returns the first available device saved in the database
        /// </summary>
        /// <returns>Device object</returns>
        public Device GetFirstDevice()
        {
            lock (locker)
            {
                // This returns the first Device row the table yields, or null if there are none.
                var device = database.Table<Device>().FirstOrDefault();
                return device;

            }
        }

        /// <summary>
        /// Returns all registered people (employees)
        /// </summary>
        /// <param name="skip">Amount of people to skip</param>
        /// <param name="limit">Amount of people to search per request</param>
        /// <returns>Person list</returns>
        public List<Person> GetEmploys(int skip = 0, int limit = 10)
        {
            lock (locker)
            {
                var list = from i in database.Table<Person>().Skip(skip).Take(limit) select (i);
                return list.ToList();
            }
        }

        /// <summary>
        /// Takes the employee by his identification
        /// </summary>
        /// <param name="id">Employee id</param>
        /// <returns>Employee object</returns>
        public Person GetEmploy(int id)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns an employee by device id user
        /// </summary>
        /// <param name="device_user_id">device id user id</param>
        /// <returns>Employee object</returns>
        public Person GetEmployByDeviceUserId(string device_user_id)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.device_user_id == device_user_id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns an employee by his Identification
        /// </summary>
        /// <param name="identification">Identification employee</param>
        /// <returns>Employee object</returns>
        public Person GetEmployByIdentification(string identification)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.identification == identification).FirstOrDefault();
            }
        }

        /// <summary>
        /// Takes the employee by cell phone number
        /// </summary>
        /// <param name="cellPhone">Cell phone number</param>
        /// <returns>Employee Object</returns>
        public Person GetEmployByCellphone(string cellPhone)
        {
            lock (locker)
            {
                return database.Table<Person>().Where(x => x.CellPhone == cellPhone).FirstOrDefault();
            }
        }

        /// <summary>
        /// Save or update an employee
        /// </summary>
        /// <param name="item">Person object</param>
        /// <returns>Number of rows affected</returns>
        public int SaveEmploy(Person item)
        {
            FalconFacade.Instance.logDebug("SaveEmploy:" + item, logger);
            lock (locker)
            {
                // A positive ID means update and anything else means insert. A positive ID with no
                // matching row makes Update affect zero rows, and nothing is inserted.
                if (item.ID > 0)
                {
                    database.Update(item);
                }
                else
                {
                    database.Insert(item);
                }

                return item.ID;

            }
        }

        /// <summary>
        /// Remove an employee
        /// </summary>
        /// <param name="id">Employee id</param>
        /// <returns>Rows removed</returns>
        public int DeleteEmploy(int id)
        {
            lock (locker)
            {
                return database.Delete<Person>(id);
            }
        }

        #endregion

        #region Others

        /// <summary>
        /// Returns the amount of attendance not synchronized with the backend
        /// </summary>
        /// <returns>Count int</returns>
        public int GetNotProcessedAttCount()
        {
            lock (locker)
            {
                // This counts every attendance whose processed value is not "T".
                return database.Table<Attendance>().Where(x => x.processed != "T").Count();

            }
        }

        /// <summary>
        /// Loads the client's settings based on the name parameter
        /// </summary>
        /// <param name="nameParameter">Parameter name</param>
        /// <returns>Client Configuration</returns>
        public Config GetConfign(string nameParameter)
        {
            lock (locker)
            {
                // This runs the same lookup as GetConfigParameter.
                return database.Table<Config>().Where(x => x.name_parameter == nameParameter).FirstOrDefault();

            }
        }

        /// <summary>
        /// Returns the attendance list that has not yet been processed for posting to the homebase server
        /// </summary>
        /// <returns>List Attendance</returns>
        public List<Attendance> getListAttendanceNotProcessed()
        {

            lock (locker)
            {
                return database.Table<Attendance>().Where(x => x.processed != "T").OrderBy(x => x.person_id).OrderBy(x => x.time).ToList();
            }
        }

        /// <summary>
        /// Returns the last attendance list processed
        /// </summary>
        /// <returns>List Attendance</returns>
        public List<Attendance> getLastAttendances(int skip = 0, int limit = 5)
        {
            lock (locker)
            {
                // Rows are ordered newest first by time. skip and limit then page through them,
                // five at a time by default.
                return database.Table<Attendance>().OrderByDescending(x => x.time).Skip(skip).Take(limit).ToList();
            }
        }

        /// <summary>
        /// Delete settings
        /// </summary>
        /// <returns>Rows affected</returns>
        public int DeleteConfig()
        {
            lock (locker)
            {
                // Removes the AppConfig row with primary key 1, the key SaveAppConfig assigns; the
                // Config table is untouched.
                return database.Delete<AppConfig>(1);
            }
        }

        /// <summary>
        /// Returns the settings of the application available in the database
        /// </summary>
        /// <returns>AppConfig object</returns>
        public AppConfig GetAppConfig()
        {
            lock (locker)
            {
                return database.Table<AppConfig>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Save or update application settings
        /// </summary>
        /// <param name="item">AppConfig object</param>
        /// <returns>AppConfig object ID</returns>
        public int SaveAppConfig(AppConfig item)
        {
            FalconFacade.Instance.logDebug("SaveAppConfig:" + item.ID, logger);
            lock (locker)
            {
                // An ID of 0 is forced to 1 and written with InsertOrReplace, so the settings live
                // in the row with key 1. That is the row DeleteConfig() removes. Any other ID goes
                // through Update, which changes nothing if that row is absent.
                if (item.ID == 0)
                {
                    item.ID = 1;
                    database.InsertOrReplace(item);
                }
                else
                {
                    database.Update(item);
                }

                return item.ID;

            }
        }
        #endregion
    }
}
