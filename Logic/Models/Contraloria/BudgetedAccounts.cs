namespace Logic.Models.Contraloria
{
    public class BudgetedAccounts
    {
    }
}
