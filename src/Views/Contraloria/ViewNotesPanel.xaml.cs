using Logic.Managers.Contraloria;
using System.Collections.Generic;
using System.Windows;

namespace BrataVan.Views.Contraloria
{
    /// <summary>
    /// Notas de un renglón del avance presupuestal; ids trae un id por nivel en el orden del ranking.
    /// </summary>
    public partial class ViewNotesPanel : Window
    {
        CTRA_BudgetManager budgetManager = new CTRA_BudgetManager();
        List<int> ids;

        public ViewNotesPanel(List<int> ids)
        {
            InitializeComponent();
            this.ids = ids;
            SeedData();
        }

        private void SeedData()
        {
            dgNotes.ItemsSource = budgetManager.GetNotes(ids)?.DefaultView;
        }

        private void AddNote_Click(object sender, RoutedEventArgs e)
        {
            budgetManager.InsertNote(ids, txtNote.Text, cbPriority.SelectedIndex);
            if (!budgetManager.Success)
            {
                MessageBox.Show(budgetManager.Message);
                return;
            }
            txtNote.Text = "";
            SeedData();
        }

        /// <summary>Prioridad (0 a 3) de la nota más reciente del renglón.</summary>
        public int GetPriority()
        {
            return budgetManager.GetPriority(ids);
        }
    }
}
