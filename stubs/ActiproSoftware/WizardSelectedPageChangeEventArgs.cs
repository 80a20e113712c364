// Stand-in for Actipro's Wizard page-change types: the argument of Wizard.SelectedPageChanging and its enums.
using System;
using System.ComponentModel;

namespace ActiproSoftware.Windows.Controls.Wizard
{
    [Flags]
    public enum WizardPageSelectionFlags
    {
        Next = 1,
        Back = 2
    }

    public enum WizardPageSequenceType
    {
        Normal,
        Stack
    }

    public class WizardSelectedPageChangeEventArgs : CancelEventArgs
    {
        public WizardSelectedPageChangeEventArgs(WizardPage oldSelectedPage, WizardPage newSelectedPage, WizardPageSelectionFlags selectionFlags)
        {
            OldSelectedPage = oldSelectedPage;
            NewSelectedPage = newSelectedPage;
            SelectionFlags = selectionFlags;
        }

        public WizardPage OldSelectedPage { get; }

        public WizardPage NewSelectedPage { get; set; }

        public WizardPageSelectionFlags SelectionFlags { get; }
    }
}
