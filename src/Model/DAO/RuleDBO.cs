/*
 * Thin static pass-through that returns the rule stored through MainDbModel.databaseManager.
 */
namespace Model.DAO
{
    public class RuleDBO
    {
        public static Rule GetRule()
        {
            return MainDbModel.databaseManager.GetRule();
        }

    }
}
