using System.Windows;
using System.Windows.Media;

namespace BrataVan;

public static class VisualTreeExtensions
{
    // Sube por el árbol visual desde child hasta el primer padre del tipo T
    public static T FindParent<T>(this object owner, DependencyObject child) where T : DependencyObject
    {
        var parent = child == null ? null : VisualTreeHelper.GetParent(child);
        while (parent != null && parent is not T)
            parent = VisualTreeHelper.GetParent(parent);
        return parent as T;
    }

    public static T FindAncestor<T>(this object owner, DependencyObject child) where T : DependencyObject
        => owner.FindParent<T>(child);
}
