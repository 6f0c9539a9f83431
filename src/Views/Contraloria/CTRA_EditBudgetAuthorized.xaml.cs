/*
 * Dialog that edits one budgeted account through EditBudgetAuthorizedViewModel, which is bound as
 * the form's data context; saving shows the view model's message and closes the dialog with a true
 * result only when the save reports success.
 */
using BrataVan.ViewModel.Contraloria;
using Logic.Models.Contraloria;
using System.Windows;

namespace BrataVan.Views.Contraloria
{
    /// <summary>
    /// Interaction logic for CTRA_EditBudgetAuthorized.xaml
    /// </summary>
    public partial class CTRA_EditBudgetAuthorized : Window
    {

        EditBudgetAuthorizedViewModel vm;
        int IdUser;
        public CTRA_EditBudgetAuthorized(BudgetedAccounts budgetAccount,int idUser)
        {
            InitializeComponent();
            IdUser = idUser;
            vm = new EditBudgetAuthorizedViewModel(budgetAccount, IdUser);
            this.DataContext = vm;

            IdUser = idUser;
        }

        private void Save_Changes_Click(object sender, RoutedEventArgs e)
        {
            var response = vm.SaveBudgetedAccount();
            // Item2 is the success flag and Item1 the message, which is shown in both cases;
            // assigning DialogResult closes the window.
            if (response.Item2)
            {
                MessageBox.Show(response.Item1);
                this.DialogResult = true;
            }
            else
                MessageBox.Show(response.Item1);
        }
    }
}
