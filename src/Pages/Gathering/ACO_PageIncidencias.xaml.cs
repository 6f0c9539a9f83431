using BrataVan.Middleware;
using Logic.Managers.Acopio;
using Logic.Models.Acopio;
using System;
using System.Windows;
using System.Windows.Controls;
using BrataVan.ViewModel.Ghatering;

namespace BrataVan.Pages.Gathering
{
    /// <summary>
    /// Lógica de interacción para ACO_PageIncidencias.xaml
    /// </summary>
    public partial class ACO_PageIncidencias : Window
    {
        /// <summary>
        /// Holds the incidence catalog shown in the Cat_Incidencias combo box; the same object is
        /// set as DataContext.
        /// </summary>
        IncidenciasViewModel _viewModel;
        /// <summary>
        /// Raised only after the adjustment is saved and has its new Id_Descuento, just before the
        /// window closes.
        /// </summary>
        public event Action<AjusteLote> OnAjusteAdded;

        private int IdDetermination;
        
        public ACO_PageIncidencias(int idDetermination)
        {
            InitializeComponent();
            IdDetermination = idDetermination;
            _viewModel = new IncidenciasViewModel();
            DataContext = _viewModel;
        }

        private void AgregarAjuste_Click(object sender, RoutedEventArgs e)
        {
            String nuevaIncidencia = txt_nuevaIncidencia.Text;
            // The box is cleared before the result is known, so a failed add loses the typed text.
            txt_nuevaIncidencia.Clear();
            if (this._viewModel.AgregarOpcion(nuevaIncidencia))
            {
                MessageBox.Show("¡Nueva Incidencia Agregada al Catálogo!");
            }
            else
            {
                MessageBox.Show("¡Error al agregar incidencia al Catálogo!");
            }

            this.txt_nuevaIncidencia.Visibility = Visibility.Hidden;
            this.AddIncidencia_Button.Visibility = Visibility.Hidden;

            // Recargar la lista de opciones en el comboBox
            IncidenciasViewModel vm = this.DataContext as IncidenciasViewModel;
            vm.CargarIncidencias();
            vm.PageLoad();


        }
        private void NuevoAjuste_Click(object sender, RoutedEventArgs e) {
            this.txt_nuevaIncidencia.Visibility = Visibility.Visible;
            this.AddIncidencia_Button.Visibility = Visibility.Visible;
        }

        private void AddAjusteDeterminacion_Click(object sender, RoutedEventArgs e)
        {
            // A numeric lot and an incidence type are required; comment and amount may be left empty.
            if (string.IsNullOrWhiteSpace(this.txt_lote.Text) || !int.TryParse(this.txt_lote.Text, out int lote) || this.Cat_Incidencias.SelectedIndex < 0)
            {
                MessageBox.Show("NO SE HA INGRESADO EL LOTE Y/O TIPO DE INCIDENCIA", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // ENCONTRÉ UN PROBLEMA, AL REALIZAR UN AJUSTE CON UN LOTE QUE NO EXISTE EN EL LOTE ACTUAL O BIEN 
                // ESTÁ EN OTRA DETERMINACIÓN SIMPLEMENTE SE AGREGABA Y DABA ERRORES MAS ADELANTE... YA QUE APARECÍA COMO AJUSTE GENERAL
                // LO REVISÉ Y CORREGÍ PARA NO PERMITIR QUE SE AGREGUE UN AJUSTE A UN LOTE FUERA DEL RANGO AL QUE PERTENECE!
                bool IsFromCurrentDetermination = ACO_DeterminacionWebManager.LoteBelongsToDetermination(IdDetermination, lote);
                // An adjustment is rejected unless its lot belongs to this determination, so it is
                // never stored as a general adjustment.
                if (IsFromCurrentDetermination)
                {
                    AjusteLote aj = new AjusteLote();
                    aj.Id_Determinacion = IdDetermination;
                    aj.Lote = lote;
                    aj.Descripcion = this.Cat_Incidencias.SelectedItem?.ToString();
                    // An empty comment is stored as an empty string rather than null.
                    aj.Comentario = string.IsNullOrEmpty(this.txt_comentario.Text) ? "" : this.txt_comentario.Text;
                    try
                    {
                        aj.Importe = double.Parse(this.txt_importe.Text);
                    }
                    catch (Exception)
                    {
                        // Any unparsable or empty amount is saved as 0 instead of stopping the
                        // save.
                        aj.Importe = 0;
                    }
                    int id_descuento = ACO_DeterminacionWebManager.AddAjusteDeterminacion(this.IdDetermination, aj.Descripcion, aj.Importe, aj.Lote, aj.Comentario);
                    // A returned -1 means the save failed; any other value is the new adjustment's
                    // id.
                    if (id_descuento != -1)
                    {
                        aj.Id_Descuento = id_descuento;
                        MessageBox.Show("Ajuste agregado correctamente!");
                        OnAjusteAdded?.Invoke(aj);
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("Error al agregar ajuste!");
                    }
                }
                else
                {
                    MessageBox.Show("Error: Este lote no corresponde a la determinación actual", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
