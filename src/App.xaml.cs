using System.Windows;

namespace BrataVan;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{

}
