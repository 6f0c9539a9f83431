/*
 * Loads a wallet's determinations, filtered by date range and search text, into Determinations. It
 * does this once in the constructor and again on every Search call. By default the filters cover
 * the last month up to today with empty text.
 */
using System.Collections.ObjectModel;
using Logic.Managers;
using Logic.Models;
using View.Ghatering;

namespace BrataVan.ViewModel.Finance
{
    /// <summary>
    /// Determinaciones de pago de fruta de una cartera para FIN_PageCtrlLotesDebt, buscadas por rango de fechas y texto.
    /// </summary>
    public class CtrlLotesDebtViewModel : ViewModelBase
    {
        private readonly int _WalletID;

        public string SearchText { get; set; } = "";
        public DateTime DateFrom { get; set; } = DateTime.Today.AddMonths(-1);
        public DateTime DateTo { get; set; } = DateTime.Today;

        private ObservableCollection<CtrlLotesDebt> _determinations = new ObservableCollection<CtrlLotesDebt>();
        public ObservableCollection<CtrlLotesDebt> Determinations
        {
            get { return _determinations; }
            set { SetProperty(ref _determinations, value); }
        }

        public CtrlLotesDebtViewModel(int walletId, int idUsuario)
        {
            _WalletID = walletId;
            // Searching in the constructor fills the list with the default filters before any
            // binding reads it.
            Search();
        }

        public void Search()
        {
            FIN_CtrlLotesDebtManager manager = new FIN_CtrlLotesDebtManager();
            manager.GetAllBy(DateFrom, DateTo, _WalletID, SearchText);
            // On failure the previous list stays and no message is shown.
            if (manager.Success)
            {
                // A new collection replaces the old one rather than being edited in place.
                Determinations = new ObservableCollection<CtrlLotesDebt>(manager.DataList);
            }
        }
    }
}
