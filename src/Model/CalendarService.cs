/*
 * Calendar service rule stored in SQLite: per-weekday and holiday flags, a date window
 * (initial_date/end_date), a daily time window, and a week position and interval. date_type_id
 * holds one of the three type constants, and CalendarServiceDBO leaves out DEFAULT_TYPE rows
 * unless it is asked for all of them. The Menu and PersonMenu through which a row was reached are
 * attached after loading. Like rule_parameters_obj, they are not stored.
 */
using SQLite;

namespace Model
{
    public class CalendarService : NAIBase{

        public const int REGULAR_TYPE = 1;
        public const int HOLIDAY_TYPE = 2;
        public const int DEFAULT_TYPE = 3;

        public string name { get; set; }
        public string code { get; set; }
        public string monday { get; set; }
        public string tuesday { get; set; }
        public string wednesday { get; set; }
        public string thursday { get; set; }
        public string friday { get; set; }
        public string saturday { get; set; }
        public string sunday { get; set; }
        public string holiday { get; set; }
        public string initial_date { get; set; }
        public string end_date { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
        public int week_pos { get; set; }
        public int each_week { get; set; }
        public string arrive_prn_creation { get; set; }
        public int date_type_id { get; set; }
        public int status_id { get; set; }
        public string rule_parameters { get; set; }

        [Ignore]
        public Menu Menu { get; set; }
        [Ignore]
        public PersonMenu PersonMenu { get; set; }
        [Ignore]
        public object rule_parameters_obj { get; set; }

        /// <summary>
        /// CalendarServiceDBO calls this after each query to record which schedule produced the
        /// service.
        /// </summary>
        public void setMenu(Menu menu){
            Menu = menu;
        }

        /// <summary>
        /// Only getPersonMenus sets this, so services loaded through the other queries keep it
        /// null.
        /// </summary>
        internal void setPersonMenu(PersonMenu personMenu)
        {
            this.PersonMenu = personMenu;
        }

        /// <summary>
        /// Debug text. Saturday and Sunday are both labelled "-S", so only their position in the
        /// string tells them apart.
        /// </summary>
        public string toString() {
            return "ID=" + ID + " name=" + name + " start_time=" + start_time + " end_time=" + end_time + " week_pos=" + week_pos + " each_week=" 
                                            + each_week + " days:M" + monday + "-Tu" + tuesday + "-W" + wednesday + "-Th" + thursday +"-Fr" + friday
                                            + "-S" + saturday + "-S" + sunday + "-H" + holiday;
        }
    }
}
