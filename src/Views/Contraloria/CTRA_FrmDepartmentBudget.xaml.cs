/*
 * Asks for a workbook as the window is built, passes its path to
 * CTRA_BudgetManager.InsertMultiple, and shows the returned table in dgExcelData or a Growl error.
 */
using Logic.Managers.Contraloria;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Views.Contraloria
{
    /// <summary>
    /// Lógica de interacción para CTRA_FrmDepartmentBudget.xaml
    /// </summary>
    public partial class CTRA_FrmDepartmentBudget : Window
    {
        public CTRA_FrmDepartmentBudget()
        {
            InitializeComponent();
            // Runs after InitializeComponent so dgExcelData exists when the table is bound.
            ReadExcel();
        }
        public void ReadExcel()
        {
            try
            {
                CTRA_BudgetManager budgetManager = new CTRA_BudgetManager();
                // The user picks the department's workbook; cancelling leaves the grid empty.
                var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = "Archivos de Excel (*.xlsx)|*.xlsx" };
                if (openFileDialog.ShowDialog() != true) return;
                DataTable dtExcel = budgetManager.InsertMultiple(openFileDialog.FileName,0);

                // Success and Message are read from the same manager instance after
                // InsertMultiple, so a reported failure wins even if a table came back.
                if (!budgetManager.Success)
                {
                    HandyControl.Controls.Growl.Error($"{budgetManager.Message}");
                    return;
                }

                // A null table with Success true still gets a generic error.
                if(dtExcel != null)
                    dgExcelData.ItemsSource = dtExcel.DefaultView;
                else
                    HandyControl.Controls.Growl.Error($"Se originó un error al extraer información del archivo");

            }
            catch (Exception ex)
            {
                // Exceptions become messages, so the constructor never throws.
                HandyControl.Controls.Growl.Error($"Error: {ex.Message}");
            }
        }
    }
}
