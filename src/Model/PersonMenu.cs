/*
 * Assignment of a menu and a service to a person between two dates stored as text; its ID comes
 * from NAIBase.
 */
using SQLite;

namespace Model
{
    public class PersonMenu : NAIBase
    {
        public string initial_date { get; set; }
        public string end_date { get; set; }
        public int person_id { get; set; }
        public int menu_id { get; set; }
        public int service_id { get; set; }
    }
}
