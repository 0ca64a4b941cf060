/*
 * Link row between a service and a menu; CreateModel adds a unique index on the pair.
 */
using SQLite;

namespace Model
{
    public class MenuService
    {
        public int service_id { get; set; }
        public int menu_id { get; set; }
    }
}
