/*
 * Shows the debts picked for a partial payment, sorted by folio and totalled per currency, and
 * saves them as one special debt under the chosen period. Save first checks every debt with
 * IsValid, then calls the scheduled payment manager. On success it publishes reload messages
 * through the event aggregator and closes the window passed as the command parameter. _IdUsuario
 * and _SelectedPeriod are plain members that the caller must set before Save runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrataVan.Helpers;
using BrataVan.Middleware;
using HandyControl.Controls;
using Logic.Managers;
using Logic.Models;

namespace BrataVan.ViewModel.Finance
{
	public class PartialPaymentViewModel : INotifyPropertyChanged
	{
		public int _WalletID { get; set; }
		public int _IdUsuario { get; set; }
		/// <summary>
		/// Save reads PeriodPayment_ID from this, so it must be assigned before the save command
		/// fires.
		/// </summary>
		public PeriodPayment _SelectedPeriod;
		public List<Debt> _SelectedDebts;
		private ObservableCollection<Debt> _debts;
		private double _payment;
		private double _sumMXN;
		private double _sumUSD;
		private string _concept;
		private readonly EventAggregatorHelper _eventAggregator;
		public ObservableCollection<Debt> Debts
		{
			get => _debts;
			set
			{
				_debts = value;
				OnPropertyChanged(nameof(Debts));
			}
		}

		public double Payment
		{
			get => _payment;
			set
			{
				_payment = value;
				OnPropertyChanged(nameof(Payment));
			}
		}

		public double SumMXN
		{
			get => _sumMXN;
			set
			{
				_sumMXN = value;
				OnPropertyChanged(nameof(SumMXN));
			}
		}

		public double SumUSD
		{
			get => _sumUSD;
			set
			{
				_sumUSD = value;
				OnPropertyChanged(nameof(SumUSD));
			}
		}

		public string Concept
		{
			get => _concept;
			set
			{
				_concept = value;
				OnPropertyChanged(nameof(Concept));
			}
		}

		public ICommand SaveCommand { get; private set; }
		public ICommand CloseCommand { get; private set; }

		public PartialPaymentViewModel(List<Debt> selectedDebts)
		{
			SaveCommand = new RelayCommandHelper<System.Windows.Window>(Save);
			CloseCommand = new RelayCommandHelper<System.Windows.Window>(Close);

			Debts = new ObservableCollection<Debt>(selectedDebts.OrderBy(s => s.Folio));
			// The sums are computed once here; nothing in this class recomputes them when a debt's
			// totals change later.
			SumMXN = Debts.Sum(d => d.TotalMXN);
			SumUSD = Debts.Sum(d => d.TotalUSD);
			_eventAggregator = new EventAggregatorHelper();
		}

		private void Save(System.Windows.Window window)
		{
			if (!IsValid())
			{
				HandyControl.Controls.MessageBox.Show("Corrige los errores antes de continuar.", "Advertencia", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			var manager = new FIN_CtrlScheduledPaymentManager();
			try
			{
				manager.InsertSpecialDebt(Debts.ToList(), _IdUsuario, _SelectedPeriod.PeriodPayment_ID, Concept);
				if (manager.Success)
				{
					// Two messages go out: one addressed to CtrlScheduledPaymentViewModel, then
					// the plain string ReloadSave. The window closes only after both are
					// published.
					EventComms eventComms = new EventComms { Reload = true, To = "CtrlScheduledPaymentViewModel", Message = "ReloadCtrl" };
					_eventAggregator.Publish(eventComms);

					_eventAggregator.Publish("ReloadSave");
					window.Close();
				}
				else
				{
					// On a manager failure or an exception the window stays open, so the user can
					// try again.
					HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {manager.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}
			catch (Exception ex)
			{
				HandyControl.Controls.MessageBox.Show($"Ocurrió un error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void Close(System.Windows.Window window)
		{
			window.Close();
		}

		private bool IsValid()
			{
				bool isValid = true;

				// A debt fails when either total exceeds what is pending in that currency, for
				// example TotalUSD 50 against PendingUSD 40. It also fails when both totals are
				// zero or less. An empty list passes.
				if (Debts.Where(d => d.TotalMXN > d.PendingMXN || d.TotalUSD > d.PendingUSD).Count() > 0)
				{
				isValid = false;
				}

				if (Debts.Where(d => d.TotalMXN <= 0 && d.TotalUSD <= 0).Count() > 0)
				{
					isValid = false;
				}

				return isValid;
			}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
