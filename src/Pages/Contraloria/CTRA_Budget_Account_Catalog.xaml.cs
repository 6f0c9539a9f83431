/*
 * Shows a three-level catalog of budget accounts: type 1 in dgCuentaMaestra, type 2 in
 * dgCuentaMayor and type 3 in dgSubcuenta. The constructor loads type 1 accounts under parent 0.
 * Selecting a row in a grid tagged "1" or "2" loads that row's children into the next grid, and
 * each SeedData call first empties the grids below the one it fills. A successful edit or add
 * reloads the top level from the root, while disabling an account reloads only that account's
 * level under its parent.
 */
using Logic.Managers.Contraloria;
using Logic.Models.Contraloria;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Pages.Contraloria
{
    /// <summary>
    /// Lógica de interacción para CTRA_Budget_Account_Catalog.xaml
    /// </summary>
    public partial class CTRA_Budget_Account_Catalog : Page
    {
        /// <summary>
        /// Replaced by a new list on each SeedData call, so it holds only the most recently loaded
        /// level; grids filled earlier keep the list they were given.
        /// </summary>
        public List<BudgetAccount> allBudgets { get; set; }

        public int _IdUsuario { get; set; }
        public CTRA_Budget_Account_Catalog(int idusuario)
        {
            this._IdUsuario = idusuario;
            this.allBudgets = new List<BudgetAccount>();
            InitializeComponent(); 
            // Must follow InitializeComponent, since SeedData uses the named grids it creates.
            SeedData(ref dgCuentaMaestra, 0, 1);
        }

        private void Add_BudgetMaster_Click(object sender, RoutedEventArgs e) { 
        
        }

        public void SeedData(ref DataGrid tabla, int idParent, int typeAccount)
        {
            // Example: a type 2 load clears dgCuentaMayor and dgSubcuenta, then refills
            // dgCuentaMayor below, so the old subaccounts disappear; a type 3 load clears only
            // dgSubcuenta.
            if (typeAccount != 3)
            {
                dgCuentaMayor.ItemsSource = null;
                dgSubcuenta.ItemsSource = null;
            }
            else
            {
                dgSubcuenta.ItemsSource = null;
            }

            // Rows are the children of idParent at level typeAccount. A DBNull in an ID column
            // makes Convert.ToInt32 throw, while a DBNull text column becomes an empty string.
            DataTable dtbudgets = CTRA_BudgetManager.GetBudgets(idParent, typeAccount);
            this.allBudgets = new List<BudgetAccount>();
            foreach (DataRow rowbudget in dtbudgets.Rows)
            {
                BudgetAccount ba = new BudgetAccount();
                ba.IdBudgetAccount = Convert.ToInt32(rowbudget["IdBudget"]);
                ba.TypeAccount = Convert.ToInt32(rowbudget["typeAccount"]);
                ba.IdParentBudgetAccount = Convert.ToInt32(rowbudget["IdParentBudgetAccount"]);
                ba.Name = rowbudget["Name"].ToString();
                ba.Code = rowbudget["Code"].ToString();
                ba.Description = rowbudget["Description"].ToString();
                this.allBudgets.Add(ba);
            }

            tabla.ItemsSource = this.allBudgets;
        }

        private void EditBudget(object sender, RoutedEventArgs e) {
            // Obtiene el botón que disparó el evento
            if (sender is Button editButton) {
                // Obtiene el DataGridRow asociado con el botón
                var dataGridRow = this.FindParent<DataGridRow>(editButton);
                // If the button has no enclosing row, the click does nothing.
                if (dataGridRow != null) {
                    // Obtiene el elemento de datos (Item) asociado a la fila
                    BudgetAccount selectedBudget = dataGridRow.Item as BudgetAccount;
                    BrataVan.Views.Contraloria.FrmEditCreateBudget f = new Views.Contraloria.FrmEditCreateBudget(selectedBudget);
                    Nullable<bool> result = f.ShowDialog();
                    // ShowDialog returns false or null on cancel; only true triggers a reload,
                    // which starts again from the root and, through SeedData, empties both lower
                    // grids.
                    if (result == true) {
                        allBudgets = new List<BudgetAccount>();
                        SeedData(ref dgCuentaMaestra, 0, 1);
                    }
                }
            }
        }

        private void DisableBudget(object sender, RoutedEventArgs e) {
            if (sender is Button disablebutton) {
                var dataGridRow = this.FindParent<DataGridRow>(disablebutton);
                int TypeAccount = 0; int IdBudgetAccountParent = 0; int IdBudgetAccount = 0;
                if (dataGridRow != null) {
                    if (dataGridRow.Item is BudgetAccount selectedBudget) {
                        IdBudgetAccount = selectedBudget.IdBudgetAccount;
                        TypeAccount = selectedBudget.TypeAccount;
                        IdBudgetAccountParent = selectedBudget.IdParentBudgetAccount;
                    }
                }
                bool resultado = CTRA_BudgetManager.DisableBudgets(IdBudgetAccount, TypeAccount);
                if (resultado == true) {
                    MessageBox.Show("Cuenta borrada correctamente!");
                    // Example: disabling a type 3 account whose parent is 12 reloads dgSubcuenta
                    // with the remaining children of 12 and leaves the upper grids as they are.
                    switch (TypeAccount) {
                        case 1:
                            SeedData(ref dgCuentaMaestra, IdBudgetAccountParent, TypeAccount);
                            break;
                        case 2:
                            SeedData(ref dgCuentaMayor, IdBudgetAccountParent, TypeAccount);
                            break;
                        case 3:
                            SeedData(ref dgSubcuenta, IdBudgetAccountParent, TypeAccount);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (sender is DataGrid source) {
                var currentTag = source.Tag;
                // Skipped when nothing is selected, as after SeedData empties the grid.
                if (source.SelectedItem != null) {
                    BudgetAccount selectedBudget = (BudgetAccount)source.SelectedItem;
                    int idbudget = selectedBudget.IdBudgetAccount;
                    // Tag is matched against the strings "1" and "2"; any other tag loads nothing.
                    switch (currentTag) {
                        case "1":
                            SeedData(ref dgCuentaMayor, idbudget, 2);
                            break;
                        case "2":
                            SeedData(ref dgSubcuenta, idbudget, 3);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void Add_Budget_Click(object sender, RoutedEventArgs e) {
            // Passing a null account opens the dialog to create a new one; success reloads the top
            // level from the root.
            BrataVan.Views.Contraloria.FrmEditCreateBudget f = new Views.Contraloria.FrmEditCreateBudget(null);
            Nullable<bool> result = f.ShowDialog();
            if (result == true) {
                allBudgets = new List<BudgetAccount>();
                SeedData(ref dgCuentaMaestra, 0, 1);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            // Done on Loaded rather than in the constructor, because GetWindow finds the host
            // window only after the page is in its tree.
            Window window = Window.GetWindow(this);

            TitleBar.Navigate(new BrataVan.Pages.UTIL_PageTitleBar(window, _IdUsuario, "CATÁLOGO CUENTAS PRESUPUESTALES"));
        }
    }
}
