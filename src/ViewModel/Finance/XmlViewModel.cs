using Logic.Managers;
using Logic.Models.Finance;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BrataVan.ViewModel.Finance;

/// <summary>
/// The uploaded CFDI invoices, newest first, for the upload window's grid.
/// </summary>
public class XmlViewModel : INotifyPropertyChanged
{
    private ObservableCollection<Xml> _facturas;
    public ObservableCollection<Xml> Facturas
    {
        get => _facturas;
        set { _facturas = value; OnPropertyChanged(nameof(Facturas)); }
    }

    public XmlViewModel()
    {
        SeedData();
    }

    public void SeedData()
    {
        var xmlManager = new FIN_XmlManager();
        Facturas = new ObservableCollection<Xml>(xmlManager.GetAllBy());
        if (!xmlManager.Success)
            DebtViewModel.ShowError(xmlManager.Message);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
