/*
 * Stored rule record keyed by NAIBase.ID, with package, version, credentials and content all kept
 * as text; RuleDBO.GetRule returns one.
 */
namespace Model
{
    public class Rule: NAIBase
    {
        public string person_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string package { get; set; }
        public string version { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string process { get; set; }
        public string content { get; set; }
    }
}
