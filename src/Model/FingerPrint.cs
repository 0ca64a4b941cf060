/*
 * SQLite-mapped biometric template row, tied to a person through person_id, with type codes,
 * format names and fields that the upgrade routines in MainDbModel normalise.
 */
using SQLite;
using System;

namespace Model
{
    public class FingerPrint
  {
      /// <summary>
      /// Short codes for the two main kinds; the TYPE_ values continue the same numbering from 3.
      /// </summary>
      public const int FP = 1;
      public const int FACE = 2;

      public const int TYPE_VOICE_PRINT = 3;
      public const int TYPE_IRIS = 4;
      public const int TYPE_RETINA = 5;
      public const int TYPE_PALM_PRINT = 6;
      public const int TYPE_FINGER_VEIN = 7;
      public const int TYPE_PALM = 8;
      public const int TYPE_VISIBLE_LIGHT_FACE = 9;

      public const string FORMAT_ZK = "ZK"; 
      public const string FORMAT_OPEN = "OPEN";

      [PrimaryKey, AutoIncrement]
      public int ID { get; set; }
      
    public TimeSpan utime { get; set; }

    public int area_id { get; set; }
    public int branch_office_id { get; set; }
    public int deltag { get; set; }
    public int enterprise_id { get; set; }
    public int fingerid { get; set; }
        public int size { get; set; }
        public string template { get; set; }
    public int valid { get; set; }
        public string valid_size { get; set; }
        public int person_id { get; set; }
    public string processed { get; set; }

        /// <summary>
        /// Lower-case hex MD5 of template, filled by the upgrade and indexed as fp_template.
        /// </summary>
        public string templateMD5 { get; set; } 

    // Campos que son RIS 
        public int index { get; set; }
        public int duress { get; set; }
    public int tmp_type { get; set; }


    public int majorver { get; set; }
          public int minorver { get; set; }

        public string format { get; set; }

        /// <summary>
        /// Compact summary for log lines.
        /// </summary>
        public override string ToString()
        {

            return "ID=" + ID + " fingerid=" + fingerid + " tmp_type=" + tmp_type + " person_id=" + person_id + " processed=" + processed;
        }
    }
}
