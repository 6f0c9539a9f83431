using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Logic.Managers.Acopio;
using Microsoft.Win32;
using View.Ghatering;

namespace BrataVan.ViewModel.Ghatering
{
    class IncidenciasViewModel : ViewModelBase
    {
        //CONEXION
        static readonly string _ConnectionString = ConfigurationManager.ConnectionStrings["AgroExportConnection"].ToString();
        public IncidenciasViewModel()
        {
            PageLoad();
        }

        public void PageLoad()
        {
            // Opciones is created here, so AgregarOpcion relies on the constructor having run
            // PageLoad first.
            Opciones = new ObservableCollection<string>(CargarIncidencias());
        }

        private ObservableCollection<string> _opciones;
        public ObservableCollection<string>  Opciones 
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

        public IEnumerable<string> CargarIncidencias()
        {
            var incidenciasList = new List<string>();
            using (SqlConnection connection = new SqlConnection(_ConnectionString))
            {
                connection.Open();
                string query = "select nombre from Costos_CatalogoAjustes";
                SqlCommand command = new SqlCommand(query, connection);
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // A null nombre makes GetString throw and stops the load.
                    incidenciasList.Add(reader.GetString(0));
                }
            }
            return incidenciasList;
        }
        public bool AgregarOpcion(string nuevaOpcion)
        {
            // The option is added to the list before the catalogue insert, so it stays visible
            // even when AgregarAjusteCatalogo returns false or throws.
            Opciones.Add(nuevaOpcion);

            ACO_DeterminacionWebManager AjustesManager = new ACO_DeterminacionWebManager();

            // The result of the catalogue insert is what the caller receives; duplicates are not
            // checked here.
            bool Tonelaje = AjustesManager.AgregarAjusteCatalogo(nuevaOpcion);

            return Tonelaje;
        }
    }
}
