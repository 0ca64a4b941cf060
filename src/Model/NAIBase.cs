/*
 * Base record whose ID is a primary key without auto-increment, so callers must supply IDs.
 */
using SQLite;

namespace Model
{
    public class NAIBase 
    {
        [PrimaryKey]
        public int ID { get; set; }
    }
}
