using Logic.Managers;
using Logic.Models.Finance;
using System.Collections.ObjectModel;

namespace BrataVan.ViewModel.Finance;

/// <summary>
/// The uploaded CFDI invoices, newest first, for the upload window's grid.
/// </summary>
public class XmlViewModel
{
    public ObservableCollection<Xml> Facturas { get; }

    public XmlViewModel()
    {
        var xmlManager = new FIN_XmlManager();
        Facturas = new ObservableCollection<Xml>(xmlManager.GetAllBy());
        if (!xmlManager.Success)
            DebtViewModel.ShowError(xmlManager.Message);
    }
}
