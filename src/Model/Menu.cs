/*
 * Menu entity keyed by the shared ID from NAIBase, with its rule settings held as text.
 */
namespace Model
{
    public class Menu : NAIBase
    {
        public const int DEFAULT_PTOID = 1;

        public string name { get; set; }
        public string description { get; set; }
        public string code { get; set; }
        public int pto_id { get; set; }
        public string arrive_prn_creation { get; set; }
        public int status_id { get; set; }
        public string rule_parameters { get; set; }

        /// <summary>
        /// Runtime-only parsed form of rule_parameters; it is not stored as a column.
        /// </summary>
        [SQLite.Ignore]
        public object rule_parameters_obj { get; set; }
    }
}
