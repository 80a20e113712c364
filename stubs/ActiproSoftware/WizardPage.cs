// Stand-in for Actipro's WizardPage: a page of the Wizard, with the Caption and Description shown above it.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Wizard
{
    public class WizardPage : ContentControl
    {
        public string Caption { get; set; }

        public string Description { get; set; }
    }
}
