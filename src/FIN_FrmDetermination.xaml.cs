using System.Collections.Generic;
using System.Windows;
using Logic.Models;

namespace BrataVan
{
    /// <summary>
    /// Detalle de una determinación: sus lotes (costos) y el texto de sus incidencias.
    /// </summary>
    public partial class FIN_FrmDetermination : Window
    {
        public FIN_FrmDetermination(List<Costo_General> costos, int idUsuario, int walletId, int modo, string descripcion, int idDeterminacion)
        {
            InitializeComponent();
            txtDescription.Text = descripcion;
            dgCostos.ItemsSource = costos;
        }
    }
}
