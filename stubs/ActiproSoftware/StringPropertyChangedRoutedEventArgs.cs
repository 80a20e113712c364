// Stand-in for Actipro's StringPropertyChangedRoutedEventArgs: the argument of MaskedTextBox.TextChanged.
using System.Windows;

namespace ActiproSoftware.Windows
{
    public class StringPropertyChangedRoutedEventArgs : RoutedEventArgs
    {
    }
}
