/*
 * Data-only concept record extending NAIBase. Every field, including dates, IDs, flags and
 * rounding settings, is held as a string, so callers must convert values themselves.
 */
namespace Model
{
    public class Concept: NAIBase
    {
        public string name { get; set; }
        public string description { get; set; }
        public string initial_date { get; set; }
        public string code { get; set; }
        public string end_date { get; set; }
        public string require_authorization { get; set; }
        /// <summary>
        /// status_id and enterprise_id are strings here, unlike the int columns of the same names
        /// in Attendance and CalendarService.
        /// </summary>
        public string status_id { get; set; }
        public string enterprise_id { get; set; }
        public string report_order { get; set; }
        public string surcharge { get; set; }
        public string type { get; set; }
        public string concern_to { get; set; }
        public string workcode { get; set; }
        public string paid { get; set; }
        public string branch_office_id { get; set; }
        public string system_code { get; set; }
        public string affects_payroll { get; set; }
        public string file_template { get; set; }
        public string search_period { get; set; }
        public string many_interval_class { get; set; }
        public string round_min { get; set; }
        public string round_mode { get; set; }
        public string subtype { get; set; }
        public string round_min_ref { get; set; }
        public string filter_simultaneous { get; set; }
        
        /// <summary>
        /// A concept turns into text as just its name, so a null name gives null.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
