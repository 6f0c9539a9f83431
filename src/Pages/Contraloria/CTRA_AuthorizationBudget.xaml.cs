/*
 * Shows the budgeted accounts in a grid and lets each row's button open an edit dialog for that
 * account. When the dialog returns true the grid is reloaded from the manager. If the load fails,
 * the grid keeps whatever the manager returned and its message is shown.
 */
using BrataVan.Views.Contraloria;
using Logic.Managers.Contraloria;
using Logic.Models.Contraloria;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Pages.Contraloria
{
    /// <summary>
    /// Cuentas presupuestadas pendientes de autorizar; cada una se edita en CTRA_EditBudgetAuthorized.
    /// </summary>
    public partial class CTRA_AuthorizationBudget : Page
    {
        public int _IdUser { get; set; }

        public CTRA_AuthorizationBudget(int idUser)
        {
            _IdUser = idUser;
            InitializeComponent();
            SeedData();
        }

        private void SeedData()
        {
            CTRA_BudgetManager budgetManager = new CTRA_BudgetManager();
            dgBudgetedAccounts.ItemsSource = budgetManager.GetBudgetedAccounts();
            if (!budgetManager.Success)
                MessageBox.Show(budgetManager.Message);
        }

        private void Authorize_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in a row template, so its DataContext is that row's
            // BudgetedAccounts; any other sender is ignored.
            if (sender is Button button && button.DataContext is BudgetedAccounts account)
            {
                CTRA_EditBudgetAuthorized f = new CTRA_EditBudgetAuthorized(account, _IdUser);
                // Only a true dialog result reloads the grid.
                if (f.ShowDialog() == true)
                    SeedData();
            }
        }
    }
}
