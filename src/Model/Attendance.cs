/*
 * SQLite-mapped attendance record. The plain properties become columns, while the [Ignore]
 * properties carry the related Person, Menu, calendar service and result data in memory only.
 * PersonDBO.getPersonFromAtt fills Person lazily, so it acts as a per-record cache.
 */
using SQLite;
using System.Collections.Generic;

namespace Model
{
    public class Attendance
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string gps_position { get; set; }
        public int attendance_type_id { get; set; }
        public int branch_office_id { get; set; }
        public string creation_date { get; set; }
        public int device_att_status_id { get; set; }
        public int device_id { get; set; }
        public int enterprise_id { get; set; }
        public string ip_address { get; set; }
        public int logstamp { get; set; }
        public string photo { get; set; }
        public string processed { get; set; }
        public string reserved_1 { get; set; }
        public string reserved_2 { get; set; }
        public string time { get; set; }
        public string valid { get; set; }
        public int verification_mode_id { get; set; }
        public string work_code { get; set; }
        public int person_id { get; set; }
        public string time_encrypted { get; set; }

        /// <summary>
        /// Integer codes named after verification methods. The numbering is not contiguous (0, 1,
        /// 2, 15, 51, 52), so compare against the names rather than assuming a range.
        /// </summary>
        public const int PASSWORD   = 0;
        public const int FINGERPRINT = 1;
        public const int FACE=15;
        public const int CARD       = 2;
        public const int VOICE = 51;
        public const int PHOTO = 52;

        /// <summary>
        /// Set by PersonDBO.getPersonFromAtt on the first lookup and reused after that. Because
        /// SQLite ignores it, it is empty again whenever the row is reloaded.
        /// </summary>
        [Ignore]
        public Person Person { get; set; }
        [Ignore]
        public Menu Menu { get; set; }
        [Ignore]
        public CalendarService Service { get; set; }
        [Ignore]
        public IDictionary<string, object> resultData { get; set; }

        /// <summary>
        /// Lower-case alias that returns exactly the ToString text, for example "ID=5 time=...
        /// work_code=... person_id=7 processed=...".
        /// </summary>
        public string toString() {
            return ToString();
        }
        
        public override string ToString(){
            return "ID=" + ID + " time=" + time + " work_code=" + work_code + " person_id=" + person_id + " processed=" + processed;
        }
    }
}
