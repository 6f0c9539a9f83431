/*
 * Declares a single Close member for types that can be closed.
 */
namespace BrataVan.Helpers
{
    public interface IWindowHelper
    {
        void Close();

    }
}
