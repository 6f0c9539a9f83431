/*
 * Lists a wallet's payment periods five per page, newest id first, and lets the view add, edit or
 * delete them through FIN_PeriodPaymentManager. All periods are loaded once into _allItems. Every
 * change goes to the manager first and is applied to _allItems only if the manager reports
 * Success, after which PageLoad rebuilds the visible Periods slice. Adding and editing always
 * publish a PeriodLoad message for DebtViewModel. Deleting publishes it only when the current
 * period is removed while others remain.
 */
using BrataVan.Helpers;
using BrataVan.Middleware;
using HandyControl.Controls;
using Logic.Managers;
using Logic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;

namespace BrataVan.ViewModel.Finance
{
	public class PeriodPaymentViewModel : INotifyPropertyChanged
	{
		public int _WalletID { get; set; }
		public int _IdUsuario { get; set; }
		private readonly EventAggregatorHelper _eventAggregator;
		private List<PeriodPayment> _allItems;
		private ObservableCollection<PeriodPayment> _periods;
		public ObservableCollection<PeriodPayment> Periods
		{
			get => _periods;
			set
			{
				_periods = value;
				OnPropertyChanged(nameof(Periods));
			}
		}
		public int CurrentPage
		{
			get => _currentPage;
			// The setter calls PageLoad, so stepping pages, or setting the page from code, always
			// rebuilds Periods.
			set { _currentPage = value; OnPropertyChanged(nameof(CurrentPage)); PageLoad(); }
		}

		public int TotalPages
		{
			get => _totalPages;
			set { _totalPages = value; OnPropertyChanged(nameof(TotalPages)); }
		}

		public ICommand GoToNextPageCommand { get; }
		public ICommand GoToPreviousPageCommand { get; }
		public ICommand DeleteCommand { get; private set; }
		public ICommand AddCommand { get; set; }
		public ICommand SaveCommand { get; private set; }



        private FIN_PeriodPaymentManager _PeriodPaymentManager = new FIN_PeriodPaymentManager();
		private int _currentPage = 1;
        private int _totalPages;
        private int _pageSize = 5;
		public PeriodPaymentViewModel(int walletID)
		{
			GoToNextPageCommand = new RelayCommandHelper(GoToNextPage, () => CurrentPage < TotalPages);
			GoToPreviousPageCommand = new RelayCommandHelper(GoToPreviousPage, () => CurrentPage > 1);
			DeleteCommand = new RelayCommandHelper<int>(Delete);
			AddCommand = new RelayCommandHelper(AddPeriodPayment);
			SaveCommand = new RelayCommandHelper<PeriodPayment>(Save);

			_eventAggregator = new EventAggregatorHelper();

			_WalletID = walletID;
			SeedData(walletID);
			PageLoad();
        }

        private void PageLoad()
        {
            // _allItems is still null here only when the manager reported failure in SeedData; in
            // that case Periods is left unset.
            if (_allItems == null) return;

            var ordered = _allItems.OrderByDescending(i => i.PeriodPayment_ID);
            // Example: 12 periods give 3 pages, and page 3 skips 10 periods and shows the last 2.
            CalculateTotalPages(ordered.Count());

            Periods = new ObservableCollection<PeriodPayment>(
                ordered.Skip((_currentPage - 1) * _pageSize).Take(_pageSize)
            );
        }

        private void SeedData(int walletID)
		{
            try
            {
				_PeriodPaymentManager.GetAllBy(walletID);
				if (!_PeriodPaymentManager.Success)
				{
					HandyControl.Controls.MessageBox.Show(_PeriodPaymentManager.Message);
					return;
				}
				_allItems = _PeriodPaymentManager.DataList;
            }
            catch (Exception ex)
            {
				// After an exception the list is empty rather than null, so PageLoad and adding
				// still run.
				_allItems = new List<PeriodPayment>();
				System.Windows.MessageBox.Show(ex.Message);
            }
		}

		private void Delete(int id)
		{
			// An id that is not in _allItems does nothing and shows no message.
			var itemToRemove = _allItems.Where(i => i.PeriodPayment_ID == id).FirstOrDefault();
			if (itemToRemove != null)
			{
				_PeriodPaymentManager.Delete(itemToRemove.PeriodPayment_ID);
                if (_PeriodPaymentManager.Success)
                {
					HandyControl.Controls.MessageBox.Show("El registro se eliminó correctamente", "-", MessageBoxButton.OK, MessageBoxImage.Information);
					_allItems.Remove(itemToRemove);
					// When the deleted period was current, the one with the highest remaining id
					// takes over, as the manager did in the database, and the debt screen is told to reload.
					if (_allItems != null && _allItems.Count() > 0 && itemToRemove.IsActual)
					{
						_allItems.OrderByDescending(i => i.PeriodPayment_ID).FirstOrDefault().IsActual = true;
						SelectPeriod_Callback();
					}
					// Deleting the only row of the last page moves back to the page before it.
					if (_currentPage > 1 && (_currentPage - 1) * _pageSize >= _allItems.Count())
						CurrentPage--;
					// Rebuilds the page in every case; when the page stepped back, the CurrentPage
					// setter has already rebuilt it once. Example: 11 periods on page 3, one is
					// deleted, leaving 10. Since (3 - 1) * 5 = 10 is not below 10, the view moves
					// to page 2.
					PageLoad();
				}
                else
                {
					HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {_PeriodPaymentManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		private void AddPeriodPayment()
		{
			try
			{
				// Picks the period with the latest end date and prefers the current one on a tie,
				// because false sorts before true for IsActual == false. The new period starts
				// where that one ends and lasts seven days, or starts now when there are no
				// periods.
				var last = _allItems.OrderByDescending(i => i.DateEnd).ThenBy(i => i.IsActual == false).FirstOrDefault();

				DateTime initialdate = last != null ? last.DateEnd : DateTime.Now;
				// The id from GenerateNewId is provisional and is replaced by the manager's
				// InsertedId after a successful insert. The new period is created as the current
				// one.
				var newPeriod = new PeriodPayment
				{
					PeriodPayment_ID = GenerateNewId(),
					DateInit = initialdate,
					DateEnd = initialdate.AddDays(7),
					IsActual = true,
					Wallet_ID = _WalletID,
					IdUserCreated = _IdUsuario,
                };

				_PeriodPaymentManager.Insert(newPeriod);
				if (!_PeriodPaymentManager.Success)
				{
					HandyControl.Controls.MessageBox.Show($"Error al guardar: {_PeriodPaymentManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// Earlier periods lose the current flag only after the insert succeeds, so once
				// the new period is added it is the only current item in the list.
				foreach (var item in _allItems.Where(i => i.IsActual))
				{
					item.IsActual = false;
				}

				newPeriod.PeriodPayment_ID = _PeriodPaymentManager.InsertedId;

				SelectPeriod_Callback();
				_allItems.Add(newPeriod);
				PageLoad();
			}
			catch (Exception ex)
			{
				HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		
		private void Save(PeriodPayment period)
		{
			try
			{
				_PeriodPaymentManager.Update(period);
				if (!_PeriodPaymentManager.Success)
				{
					HandyControl.Controls.MessageBox.Show($"Error al guardar: {_PeriodPaymentManager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				// Only the two dates are copied to the local item; the passed period's other
				// fields are not mirrored.
				_allItems.Where(i => i.PeriodPayment_ID == period.PeriodPayment_ID).FirstOrDefault().DateInit = period.DateInit;
                _allItems.Where(i => i.PeriodPayment_ID == period.PeriodPayment_ID).FirstOrDefault().DateEnd = period.DateEnd;
				SelectPeriod_Callback();
				PageLoad();
			}
			catch (Exception ex)
			{
				HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
		}
		
		public void SelectPeriod_Callback()
		{
			EventComms eventComms = new EventComms { Reload = true, To = "DebtViewModel", Message = "PeriodLoad"};
			_eventAggregator.Publish(eventComms);
		}
		public void GoToNextPage()
		{
			if (CurrentPage < TotalPages)
				CurrentPage++;
		}

		public void GoToPreviousPage()
		{
			if (CurrentPage > 1)
				CurrentPage--;
		}

		private void CalculateTotalPages(int itemCount)
		{
			// Rounds up: 11 items at 5 per page give 3 pages. No items give 0 pages, which
			// disables both paging commands while CurrentPage is 1.
			TotalPages = (int)Math.Ceiling((double)itemCount / _pageSize);
		}

		private int GenerateNewId()
		{
			// Looks only at the periods on the shown page, and returns 1 when that page is empty.
			return Periods.Any() ? Periods.Max(x => x.PeriodPayment_ID) + 1 : 1;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
