/*
 * Loads one palletizing lot's rows from the Costos_DescProductor table into an observable list,
 * and lets the view insert, update or delete the selected row. The constructor stores the lot id
 * and fills the list once through SeedData. It then builds the three commands, which share the
 * CanUpdateOrDelete guard. Each command opens its own connection from the configured connection
 * string and runs one parameterized statement. Only after that statement succeeds does it mirror
 * the change in CostosDescProductores, so a failing statement leaves the list as it was.
 */
using Logic.Models;
using BrataVan.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Configuration;
using System.Linq;

namespace BrataVan.ViewModel.Finance
{
    public class FIN_CostoDescProductorViewModel : INotifyPropertyChanged
	{
		public int _IdUsuario { get; set; }
		public int _IdPalletizado { get; set; }
		/// <summary>
		/// Bound list of rows for the lot. Its own add and remove events reach the view, but
		/// replacing the whole collection would not, because this setter raises no notification.
		/// </summary>
		public ObservableCollection<Costos_DescProductor> CostosDescProductores { get; set; }
        private Costos_DescProductor _selectedCostosDescProductor;
        /// <summary>
        /// Row the three commands act on. Insert uses it only as a template for its three data
        /// values.
        /// </summary>
        public Costos_DescProductor SelectedCostosDescProductor
        {
            get { return _selectedCostosDescProductor; }
            set
            {
                _selectedCostosDescProductor = value;
                OnPropertyChanged(nameof(SelectedCostosDescProductor));
            }
        }

        public ICommand InsertCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Read when the object is built. A missing AgroExportConnection entry makes the indexer
        /// return null, and ToString then throws, so construction fails.
        /// </summary>
        private string _connectionString = ConfigurationManager.ConnectionStrings["AgroExportConnection"].ToString();

        public FIN_CostoDescProductorViewModel(int idPalletizado)
		{
			_IdPalletizado = idPalletizado;
			CostosDescProductores = new ObservableCollection<Costos_DescProductor>();
			// Runs before the commands exist, so any database error here escapes the constructor.
			SeedData();
			InsertCommand = new RelayCommandHelper(Insert, CanUpdateOrDelete);
            UpdateCommand = new RelayCommandHelper(Update, CanUpdateOrDelete);
            DeleteCommand = new RelayCommandHelper(Delete, CanUpdateOrDelete);
		}



        private void SeedData()
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                string query = "SELECT * FROM Costos_DescProductor WHERE Id_Paletizado = @Id_Paletizado";
                var cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Id_Paletizado", _IdPalletizado);
                // The unboxing casts below need the columns to arrive as exactly int and real (C#
                // float). A DBNull or another numeric type throws InvalidCastException, while a
                // DBNull Concepto becomes an empty string through ToString.
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    CostosDescProductores.Add(new Costos_DescProductor
                    {
                        Id_DesctoProductor = (int)reader["Id_DesctoProductor"],
                        Concepto = reader["Concepto"].ToString(),
                        Descuento = (float)reader["Descuento"],
                        Id_Paletizado = (int)reader["Id_Paletizado"]
                    });
                }
            }
        }

        private void Insert()
        {
            // Copies only the three data fields, so the added item is a new object and the
            // selected row is left untouched. The lot id comes from the selected row, not from
            // _IdPalletizado.
            var newItem = new Costos_DescProductor
            {
                Concepto = SelectedCostosDescProductor.Concepto,
                Descuento = SelectedCostosDescProductor.Descuento,
                Id_Paletizado = SelectedCostosDescProductor.Id_Paletizado
            };

            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var query = "INSERT INTO Costos_DescProductor (Concepto, Descuento, Id_Paletizado) VALUES (@Concepto, @Descuento, @Id_Paletizado)";
                // The batch returns the identity generated by this insert. SCOPE_IDENTITY alone
                // yields decimal, so the SQL cast to int lets ExecuteScalar's boxed result unbox
                // to int.
                var cmd = new SqlCommand(query + "; SELECT CAST(SCOPE_IDENTITY() AS int)", conn);
                cmd.Parameters.AddWithValue("@Concepto", newItem.Concepto);
                cmd.Parameters.AddWithValue("@Descuento", newItem.Descuento);
                cmd.Parameters.AddWithValue("@Id_Paletizado", newItem.Id_Paletizado);
                // If the command throws, the new item is never added to the list. The new row's id
                // is read back so a later update or delete of this item reaches it.
                newItem.Id_DesctoProductor = (int)cmd.ExecuteScalar();
            }
            CostosDescProductores.Add(newItem);
        }

        private void Update()
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                // Rewrites all three data columns of the row whose Id_DesctoProductor matches the
                // selected row's id.
                var query = "UPDATE Costos_DescProductor SET Concepto=@Concepto, Descuento=@Descuento, Id_Paletizado=@Id_Paletizado WHERE Id_DesctoProductor=@Id";
                var cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Concepto", SelectedCostosDescProductor.Concepto);
                cmd.Parameters.AddWithValue("@Descuento", SelectedCostosDescProductor.Descuento);
                cmd.Parameters.AddWithValue("@Id_Paletizado", SelectedCostosDescProductor.Id_Paletizado);
                cmd.Parameters.AddWithValue("@Id", SelectedCostosDescProductor.Id_DesctoProductor);
                cmd.ExecuteNonQuery();
            }
            // First throws InvalidOperationException when no listed item has the selected id. When
            // the selected object is the listed instance itself, the three copies below write
            // values onto themselves and change nothing.
            var existing = CostosDescProductores.First(c => c.Id_DesctoProductor == SelectedCostosDescProductor.Id_DesctoProductor);
            existing.Concepto = SelectedCostosDescProductor.Concepto;
            existing.Descuento = SelectedCostosDescProductor.Descuento;
            existing.Id_Paletizado = SelectedCostosDescProductor.Id_Paletizado;
        }

        private void Delete()
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                var query = "DELETE FROM Costos_DescProductor WHERE Id_DesctoProductor=@Id";
                var cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Id", SelectedCostosDescProductor.Id_DesctoProductor);
                cmd.ExecuteNonQuery();
            }
            // Removes by reference, so only the exact selected instance leaves the list; a
            // separate object with the same values would stay.
            CostosDescProductores.Remove(SelectedCostosDescProductor);
        }

        /// <summary>
        /// Insert, Update and Delete are enabled only while a row is selected.
        /// </summary>
        private bool CanUpdateOrDelete() => SelectedCostosDescProductor != null;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// In this class, only the SelectedCostosDescProductor setter raises this event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
