/*
 * One service-consumption row, built from an attendance by ServiceReportDBO and inserted with
 * processed set to "F".
 */
using SQLite;
using System;

namespace Model
{
    public class ServiceReport
{
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string time { get; set; }
        public int person_id { get; set; }
        public string device_user_id { get; set; }
        /// <summary>
        /// Nullable, so a report without a person-specific menu stores null in person_menu_id.
        /// </summary>
        public Nullable<int> service_id { get; set; }
        public Nullable<int> menu_id { get; set; }
        public Nullable<int> person_menu_id { get; set; }
        public string serviceName { get; set; }
        public int verification_mode_id { get; set; }
        public string processed { get; set; }
        public string work_code { get; set; }
    }
}
