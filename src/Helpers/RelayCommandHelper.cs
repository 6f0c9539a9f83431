/*
 * Wraps an Action and an optional Func<bool> as a WPF ICommand for commands that take no
 * parameter. The parameter passed to CanExecute and Execute is ignored.
 */
namespace BrataVan.Helpers;

// Clase RelayCommandHelper para los comandos sin parámetro
public class RelayCommandHelper : System.Windows.Input.ICommand
{
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;

    public RelayCommandHelper(Action execute, Func<bool> canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    /// <summary>
    /// With no predicate the command is always enabled.
    /// </summary>
    public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

    public void Execute(object parameter)
    {
        try
        {
            _execute();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Handlers go straight to CommandManager.RequerySuggested, so WPF asks CanExecute again
    /// whenever it suggests a requery.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { System.Windows.Input.CommandManager.RequerySuggested += value; }
        remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
    }
}
