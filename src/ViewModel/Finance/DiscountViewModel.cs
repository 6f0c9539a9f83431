/*
 * Holds the id of one scheduled payment, set once by the constructor and exposed as a settable
 * property.
 */
using BrataVan.Helpers;
using HandyControl.Controls;
using Logic.Managers;
using Logic.Models;

namespace BrataVan.ViewModel.Finance
{
	public class DiscountViewModel
	{
		 public int _ScheduledPayment { get; set; }

        public DiscountViewModel(int schedulePaymentId)
        {
			_ScheduledPayment = schedulePaymentId;
        }
    }
}
