/*
 * Fills the form from the given budget account, or from a new type 1 account when none is given.
 * On save it copies code, name and description back, then inserts or updates through
 * CTRA_BudgetManager. Only a new account takes its type and parent from the combos, and picking a
 * master loads the accounts under it.
 */
using Logic.Managers.Contraloria;
using Logic.Models.Contraloria;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Views.Contraloria
{
    /// <summary>
    /// Crea (budget null) o edita una cuenta del catálogo. Al editar, el tipo y la cuenta superior quedan como están.
    /// </summary>
    public partial class FrmEditCreateBudget : Window
    {
        BudgetAccount budget;

        public FrmEditCreateBudget(BudgetAccount budget)
        {
            InitializeComponent();
            this.budget = budget ?? new BudgetAccount { TypeAccount = 1 };
            // Types count from 1 and combo indexes from 0, so type 2 selects the second entry.
            cbTipo.SelectedIndex = this.budget.TypeAccount - 1;
            txtCode.Text = this.budget.Code;
            txtName.Text = this.budget.Name;
            txtDescription.Text = this.budget.Description;
            if (budget == null)
            {
                cbMaestra.ItemsSource = CTRA_BudgetManager.GetBudgets(0, 1).DefaultView;
                cbMaestra.SelectedIndex = 0;
            }
            else
            {
                cbTipo.IsEnabled = false;
                cbMaestra.IsEnabled = false;
                cbMayor.IsEnabled = false;
            }
        }

        private void cbMaestra_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against an empty master list or a cleared selection, which Convert.ToInt32
            // would otherwise turn into 0.
            if (cbMaestra.SelectedValue == null) return;
            cbMayor.ItemsSource = CTRA_BudgetManager.GetBudgets(Convert.ToInt32(cbMaestra.SelectedValue), 2).DefaultView;
            cbMayor.SelectedIndex = 0;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            budget.Code = txtCode.Text;
            budget.Name = txtName.Text;
            budget.Description = txtDescription.Text;
            CTRA_BudgetManager budgetManager = new CTRA_BudgetManager();
            // Id 0 marks an account not yet stored; only then are the combos read.
            if (budget.IdBudgetAccount == 0)
            {
                budget.TypeAccount = cbTipo.SelectedIndex + 1;
                // A type 2 account hangs from the chosen master and a type 3 account from the
                // chosen major account; any other type gets parent 0.
                budget.IdParentBudgetAccount = budget.TypeAccount switch
                {
                    2 => Convert.ToInt32(cbMaestra.SelectedValue),
                    3 => Convert.ToInt32(cbMayor.SelectedValue),
                    _ => 0
                };
                budgetManager.Insert(budget);
            }
            else
                budgetManager.Update(budget);

            // On failure the window stays open with the manager's message. DialogResult is set
            // only after a successful save, which also closes the dialog.
            if (!budgetManager.Success)
            {
                MessageBox.Show(budgetManager.Message);
                return;
            }
            DialogResult = true;
        }
    }
}
