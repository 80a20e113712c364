/*
 * Edits one SequenceStep of a geographical-address sequence in place. The constructor sets the
 * step's type and loads the controls from the step, and each control's change handler writes its
 * value straight back into that same step. OK checks that an offset was entered, and a mask too
 * when the mask box is enabled, then passes the step to the wizard window's AddStep. Every way out
 * sets the wizard window's IsEnabled back to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModularDriverWizard
{
    /// <summary>
    /// Interaction logic for SpecifyGeoAddrStepWindow.xaml
    /// </summary>
    public partial class WindowSpecifyGeoAddrStep : Window
    {
        private Window1 m_wizWindow;
        private SequenceStep m_step;


        /// <summary>
        /// The step is kept by reference, not copied, so edits made before Cancel stay in the
        /// caller's object.
        /// </summary>
        public WindowSpecifyGeoAddrStep(Window1 wizWindow, StepType stepType, SequenceStep step)
        {
            m_step = step;
            m_step.StepType = stepType;

            m_wizWindow = wizWindow;

            // Initialize all components from the Markup file
            InitializeComponent();

            // Load GUI defaults from m_step; each change is written back into m_step
            if (m_step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr)
                lbAccessType.SelectedIndex = 1;
            else
                lbAccessType.SelectedIndex = 0;

            // Only 8, 16 and 32 select an item; any other width, such as 64, leaves lbDataWidth at
            // its markup default.
            if (m_step.DataWidth == 8)
                lbDataWidth.SelectedIndex = 0;
            if (m_step.DataWidth == 16)
                lbDataWidth.SelectedIndex = 1;
            if (m_step.DataWidth == 32)
                lbDataWidth.SelectedIndex = 2;

            // BarNum is used directly as the list index, so the lbBar items must run BAR0 to BAR5
            // and then CFG.
            this.lbBar.SelectedIndex = m_step.BarNum;
            this.maskedtbSpaceOffset.Text = m_step.ByteOffset;
            this.maskedtbMask.Text = m_step.StaticMask;
            this.maskedtbValue.Text = m_step.WriteCompareValue;
        }


        private void AccessType_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 means masked read; any other index, including -1 for no selection, gives a
            // plain Read.
            if (this.lbAccessType.SelectedIndex == 1)
                m_step.AccessType = SequenceStepAccessType.MaskedReadOfGeoAddr;
            else
                m_step.AccessType = SequenceStepAccessType.Read;

            // Mask and Value are written for a masked read only
            bool isMaskedRead = m_step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr;
            // Disabling the boxes keeps their text, and the step keeps its mask and value; they
            // are only skipped by the check on OK.
            this.maskedtbMask.IsEnabled = isMaskedRead;
            this.maskedtbValue.IsEnabled = isMaskedRead;
        } // AccessType_Changed()


        private void btnStepCancel_Click(object sender, RoutedEventArgs e)
        {
            this.m_wizWindow.IsEnabled = true;
            this.Close();
        } // btnStepCancel_Click()


        private void btnStepOK_Click(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked here; the characters allowed are left to the masked text
            // box.
            if (maskedtbSpaceOffset.Text.Length < 1)
            {
                MessageBox.Show("You must specify a valid Address Space offset.");
                return;
            }

            // The mask is required only while its box is enabled, which is only for a masked read.
            if (this.maskedtbMask.IsEnabled && maskedtbMask.Text.Length < 1)
            {
                MessageBox.Show("For operations that use a mask, you must specify a valid mask value.");
                return;
            }

            m_wizWindow.IsEnabled = true;
            m_wizWindow.AddStep(m_step);
            this.Close();
        } // btnStepOK_Click()


        /// <summary>
        /// Runs on every close, whether from OK, Cancel or the title bar, so the wizard window
        /// always comes back enabled and focused.
        /// </summary>
        private void WindowGeoAddrStep_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_wizWindow.IsEnabled = true;
            m_wizWindow.Focus();
        } // WindowGeoAddrStep_Closing()


        private void Bar_Changed(object sender, SelectionChangedEventArgs e)
        {
            m_step.BarNum = this.lbBar.SelectedIndex;
        }


        private void lbDataWidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0, 1 and 2 give 1<<3 = 8, 1<<4 = 16 and 1<<5 = 32; a fourth item would give
            // 64, and no selection (-1) gives 1<<2 = 4.
            m_step.DataWidth = 1 << (3 + this.lbDataWidth.SelectedIndex);
        }


        private void SpaceOffset_Changed(object sender, RoutedEventArgs e)
        {
            // Runs on every change of the text, so the step always holds the box's current text.
            m_step.ByteOffset = this.maskedtbSpaceOffset.Text;
        }


        private void Mask_Changed(object sender, RoutedEventArgs e)
        {
            m_step.StaticMask = this.maskedtbMask.Text;
        }


        private void Value_Changed(object sender, RoutedEventArgs e)
        {
            m_step.WriteCompareValue = this.maskedtbValue.Text;
        }


        private void btnStepHelp_Click(object sender, RoutedEventArgs e)
        { //Help button pushed
            System.Windows.Forms.Control ctl = null; //passed to ShowHelp - required but not usually significant
            WizardHelp wh = new WizardHelp();
            // The topic name is URL-encoded, with %20 for each space.
            wh.ShowHelp(ctl, "PXIe%20Read%20Geographical%20Address%20Step.htm");
        } //btnStepHelp_Click
    } // class WindowSpecifyGeoAddrStep
} // namespace ModularDriverWizard
