using SQLite;

namespace Model
{
    public class Device
    {
        /// <summary>
        /// Integer codes for device kinds, visible only within this assembly.
        /// </summary>
        internal const int PUSH = 1;
        internal const int CELLPHONE = 2; 
        internal const int ZK4500 = 3;
        internal const int CONTROL_ID = 4;
        internal const int ANVIZ = 5;
        internal const int PUSH_DEFY = 6; 

        /// <summary>
        /// Names of data kinds and flags; RIS is the token that DeviceDBO.isRISActive searches for
        /// in TransFlag.
        /// </summary>
        public const string AttLog = "AttLog";
        public const string OpLog = "OpLog";
        public const string AttPhoto = "AttPhoto";
        public const string EnrollUser = "EnrollUser";
        public const string ChgUser = "ChgUser";

        public const string EnrollFP = "EnrollFP";
        public const string ChgFP = "ChgFP";
        public const string FPImag = "FPImag";
        public const string FACE = "FACE";
        public const string UserPic = "UserPic";
        public const string RIS = "RIS";
        public const string CellphoneFP = "CellphoneFP";
        public const string EnrollFace = "EnrollFace";
        public const string NotCheckFake = "NotCheckFake";

        /// <summary>
        /// The database assigns this key on insert, so a new device holds 0 until it is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string FPVersion { get; set; }
        public int TimeZone { get; set; }
        public string activation_date { get; set; }
        public string auto_process { get; set; }
        public int branch_office_id { get; set; }
        public string cmdPermissions { get; set; }
        public string code { get; set; }
        public string delay { get; set; }
        public string description { get; set; }
        public int device_model { get; set; }
        public int device_status_id { get; set; }
        public int device_type_id { get; set; }
        public string encrypt { get; set; } 
        public int enterprise_id { get; set; }
        public string ErrorDelay { get; set; }
        public string expiration_date { get; set; }
        public string identification { get; set; }
        public string info { get; set; }
        public string ip_address { get; set; }
        public string ip_address_wan { get; set; }
        public string ip_port { get; set; }
        public string language { get; set; }
        public string lastActivity { get; set; }
        public string location { get; set; }
        public string logStamp { get; set; }
        public string name { get; set; }
        public int numAtts { get; set; }
        public int numDevAtts { get; set; }
        public int numDevFPs { get; set; } 
        public int numDevUsers { get; set; }
        public int numFPs { get; set; }
        public int numUsers { get; set; }
        public string opLogStamp { get; set; } 
        public string photoStamp { get; set; }
        public string pushVer { get; set; }
        public string realtime { get; set; }
        public string speeding { get; set; }
        public int status_id { get; set; }
        public int transInterval { get; set; }
        public string transTimes { get; set; }
        /// <summary>
        /// Free-form list of flag names; checks against it are substring matches, not exact token
        /// matches.
        /// </summary>
        public string TransFlag { get; set; }
        /// <summary>
        /// Minutes required between attendances on this device, used only when the global
        /// MinTimeToAccept setting is 0; a value of 0 here falls through to 5.
        /// </summary>
        public int min_time_since_last_to_accept { get; set; }  
    }
}
