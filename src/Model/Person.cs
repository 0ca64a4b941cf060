/*
 * SQLite-mapped employee record holding identity, credentials, privilege, attendance flags and an
 * assigned menu. Fingerprints refer to it when FingerPrint.person_id matches ID.
 */
using Newtonsoft.Json;
using SQLite;

namespace Model
{
    public class Person
    {

        public const int ALPHANUMERIC = 1;
        public const int NUMERIC = 2;
        public const int VOICE = 4;

        /// <summary>
        /// Each higher level sets one more bit than the last: 2 is 0b10, 6 is 0b110 and 14 is
        /// 0b1110.
        /// </summary>
        public const int PRI_NORMAL = 0;
        public const int PRI_REGISTRAR = 2;
        public const int PRI_ADMIN = 6;
        public const int PRI_SUPER_ADMIN = 14;

        public const int MIN_BASE64_PIC_LENGTH = 200;

        /// <summary>
        /// Local auto-increment key, kept separate from person_id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int accGroup { get; set; }
        public int area_id { get; set; }
        public int branch_office_id { get; set; }
        public string CellPhone { get; set; }
        public string card { get; set; }
        public string code { get; set; }
        public string creation_date { get; set; }
        public string device_user_id { get; set; }
        public int enterprise_id { get; set; }
        public string identification { get; set; }
        public string last_name { get; set; }
        public string name { get; set; }
        public string password { get; set; }
        public int password_type { get; set; }
        public int verify_permissions { get; set; }
        public int person_id { get; set; }
        public int privilege { get; set; }
        public string profile_picture { get; set; }
        public int status_id { get; set; }
        public string timezones { get; set; }
        public string processed { get; set; }
        public string att_card { get; set; }
        public string att_id { get; set; }
        public int menu_id { get; set; }
        public string update_date { get; set; }
        /// <summary>
        /// The loaded object for menu_id; it is not stored.
        /// </summary>
        [Ignore]
        public Menu Menu { get; set; }

        /// <summary>
        /// Used in log lines such as the one in DeviceDBO.verifyLastPersonAtt.
        /// </summary>
        public override string ToString()
        {
            return name + " " + identification;
        }
    }
}
