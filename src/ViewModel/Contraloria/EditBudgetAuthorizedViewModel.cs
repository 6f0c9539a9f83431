/*
 * Holds the budgeted account being edited and saves it through CTRA_BudgetManager with the user's
 * id. It returns the message to show and whether the save succeeded.
 */
using Logic.Managers.Contraloria;
using Logic.Models.Contraloria;

namespace BrataVan.ViewModel.Contraloria
{
    public class EditBudgetAuthorizedViewModel
    {
        int idUser;
        public BudgetedAccounts BudgetedAccount { get; set; }

        public EditBudgetAuthorizedViewModel(BudgetedAccounts budgetAccount, int idUser)
        {
            BudgetedAccount = budgetAccount;
            this.idUser = idUser;
        }

        public (string, bool) SaveBudgetedAccount()
        {
            var budgetManager = new CTRA_BudgetManager();
            budgetManager.UpdateBudgetedAccount(BudgetedAccount, idUser);
            // On failure the manager's own message is returned with false.
            return budgetManager.Success ? ("Cuenta presupuestada guardada.", true) : (budgetManager.Message, false);
        }
    }
}
