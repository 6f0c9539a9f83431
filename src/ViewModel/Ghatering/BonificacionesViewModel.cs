using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using Logic.Managers.Acopio;
using Microsoft.Win32;
using View.Ghatering;

namespace BrataVan.ViewModel.Ghatering
{
    class BonificacionesViewModel : ViewModelBase
    {
        //CONEXION
        static readonly string _ConnectionString = ConfigurationManager.ConnectionStrings["AgroExportConnection"].ToString();
        //VALIDACIONES
        private bool _IsLoteValido = false;
        public BonificacionesViewModel()
        {
            // The constructor queries the database synchronously, so a connection failure surfaces
            // as an exception while the view model is being built.
            PageLoad();
        }
        public void PageLoad()
        {
            // Opciones is replaced with a new collection rather than refilled, so bindings are
            // notified through SetProperty.
            Opciones = new ObservableCollection<string>(CargarBonificaciones());
        }

        private ObservableCollection<string> _opciones;
        public ObservableCollection<string> Opciones
        {
            get { return _opciones; }
            set
            {
                SetProperty(ref _opciones, value);
            }
        }
        private ObservableCollection<string> _AjustesList;
        public ObservableCollection<string> Ajustes_List
        {
            get { return _AjustesList; }
            set
            {
                SetProperty(ref _AjustesList, value);
            }
        }
        public bool IsLoteValido
        {
            get { return _IsLoteValido; }
            set
            {
                SetProperty(ref _IsLoteValido, value);
            }
        }
        private double _Kilos;
        public double Kilos
        {
            get { return _Kilos; }
            set
            {
                SetProperty(ref _Kilos, value);
            }
        }
        private double _Precio;
        public double Precio
        {
            get { return _Precio; }
            set
            {
                SetProperty(ref _Precio, value);
            }
        }
        private double _Importe;
        public double Importe
        {
            get { return _Importe; }
            set
            {
                SetProperty(ref _Importe, value);
            }
        }
        public void LoadDataBonus(int lote, string descripcion)
        {
            DataTable data = ACO_DeterminacionWebManager.GetDataKgsLote(lote, descripcion);

            // Exactly one row is required; zero rows or several rows leave Kilos, Precio and
            // Importe holding their previous values and only show the warning.
            if (data.Rows.Count == 1)
            {
                // Obten los datos directamente por el nombre de las columnas
                DataRow row = data.Rows[0];
                Kilos = Convert.ToDouble(row["Kilos"]);
                Precio = Convert.ToDouble(row["Precio"]);
                Importe = Convert.ToDouble(row["Importe"]);
            }
            else
            {
                // Si no se encontraron datos o hay más de una fila, muestra un mensaje de advertencia
                MessageBox.Show("No se encontraron datos para el lote y descripción proporcionados.", "Advertencia", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        public void CalcularImporte(double kilos, double precio)
        {
            Kilos = kilos;
            Precio = precio;
            // Importe is recalculated from the values just stored, for example 1200 kilos at 0.85
            // gives 1020; any Importe read by LoadDataBonus is overwritten.
            Importe = Kilos * Precio;
        }
        //CARGAR BONIFICACIONES EN EL LISTADO DE BONIFICACIONES
        public IEnumerable<string> CargarBonificaciones()
        {
            var bonificacionesList = new List<string>();
            // Only the connection is disposed by this block; the reader and command are left to be
            // closed along with it.
            using (SqlConnection connection = new SqlConnection(_ConnectionString))
            {
                connection.Open();
                string query = "select nombre from ACO_CatalogoBonificaciones";
                SqlCommand command = new SqlCommand(query, connection);
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // GetString throws if nombre is null, which aborts the whole load; names are
                    // kept in the order the query returns them.
                    bonificacionesList.Add(reader.GetString(0));
                }
            }
            return bonificacionesList;
        }
    }
}
