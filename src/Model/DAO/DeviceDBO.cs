/*
 * Static helpers that decide device attendance rules. One tests whether a device's transfer flags
 * include RIS. The other tests whether enough minutes have passed since a person's last attendance
 * to accept a new one. That check reads the last record and the MinTimeToAccept setting through
 * MainDbModel.databaseManager, so CreateModel must have run first.
 */
using NLog;

namespace Model.DAO
{
    public class DeviceDBO
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null-safe substring test: a flag string such as "AttLog,RIS" counts, and a null device
        /// or null TransFlag yields false.
        /// </summary>
        public static bool isRISActive(Device deviceObj)
        {
            return deviceObj != null && deviceObj.TransFlag != null && deviceObj.TransFlag.Contains("RIS");
        }


        /// <summary>
        /// Measures the gap against the current local time.
        /// </summary>
        public static bool verifyLastPersonAtt(Person person, Device deviceObj, out float min_time_since_last_to_accept)
        {
            return verifyLastPersonAtt(person, deviceObj, System.DateTime.Now, out min_time_since_last_to_accept);
        }

        public static bool verifyLastPersonAtt( Person person, Device deviceObj, System.DateTime since, out float min_time_since_last_to_accept)
        {
            var lastAtt = MainDbModel.databaseManager.GetLastAtt(person, since);
            if ( lastAtt == null ) 
            {
                FalconFacade.Instance.logInfo("verifyLastPersonAtt: " + person + " since " + since, logger);
                // With no earlier attendance the person is accepted at once, and the out value
                // still gets the default of 5 minutes.
                min_time_since_last_to_accept = 5;
                return true;
            }

            var lDate = System.DateTime.Parse(lastAtt.time);
            double diffInMinutes = (since - lDate).TotalMinutes;

            // The threshold falls back in order: the global setting when nonzero, then the
            // device's own value, then 5 minutes.
            min_time_since_last_to_accept = float.Parse(MainDbModel.databaseManager.GetConfigParemeterValue("MinTimeToAccept", "0"));
            if (min_time_since_last_to_accept == 0)
            {
                min_time_since_last_to_accept = deviceObj.min_time_since_last_to_accept;
            }
            if (min_time_since_last_to_accept == 0)
            {
                min_time_since_last_to_accept = 5;
            }

            FalconFacade.Instance.logInfo("verifyLastPersonAtt: diffInMinutes=" + diffInMinutes + " min_time_since_last_to_accept=" + min_time_since_last_to_accept, logger);


            // The test is strictly greater: a last record at 08:00, a since of 08:05 and a
            // threshold of 5 give 5 > 5, so the result is false.
            if (diffInMinutes > min_time_since_last_to_accept)
            {
                return true;
            }
            return false;
        }
    }
}
