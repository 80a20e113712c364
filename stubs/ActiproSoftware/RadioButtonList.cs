// Stand-in for Actipro's RadioButtonList: a list of ListBoxItem choices, one selected.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls
{
    public class RadioButtonList : ListBox
    {
    }
}
