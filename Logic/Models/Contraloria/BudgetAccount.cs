/*
 * One budget account with a type, code, name and description. IdParentBudgetAccount links it to
 * its parent account.
 */
namespace Logic.Models.Contraloria
{
    public class BudgetAccount
    {
        public int IdBudgetAccount { get; set; }
        public int TypeAccount { get; set; }
        public int IdParentBudgetAccount { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
