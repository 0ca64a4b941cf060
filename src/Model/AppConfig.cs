/*
 * SQLite settings row with a fixed, non-auto-increment key, holding the server address, the koala
 * configuration and enterprise ID, and the UpdateDB value.
 */
using SQLite;

namespace Model
{
    public class AppConfig
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string server { get; set; }
        public string koalaConfiguration { get; set; }
        public string koalaEnterpriseId { get; set; }
        public string UpdateDB { get; set; }
    }
}
