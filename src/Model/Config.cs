/*
 * SQLite key/value settings row: a parameter name and its value, under an auto-increment ID.
 */
using SQLite;

namespace Model
{
    public class Config
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string name_parameter { get; set; }
        public string value_parameter { get; set; }
    }
}
