/*
 * Lets the user edit one interrupt sequence step (detect, remove or disable) that reads, writes or
 * compares a value at a bar offset, optionally under a mask. The constructor copies the step's
 * fields into the controls. Each change handler then writes one control's value back into m_step
 * and calls UpdateDescriptiveText to rebuild the pseudo-code line in tbPseudoCode.
 * AccessType_Changed and the mask check boxes decide which inputs are enabled. btnStepOK_Click
 * checks that every enabled input is non-empty before handing m_step to the wizard, and OK, Cancel
 * and WindowStep_Closing each set the wizard's IsEnabled back to true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ModularDriverWizard
{
    /// <summary>
    /// Interaction logic for SpecifyStepWindow.xaml
    /// </summary>
    public partial class WindowSpecifyStepWithMask : Window
    {
        /// <summary>
        /// Wizard window that receives the finished step through AddStep; every exit path of this
        /// dialog re-enables it.
        /// </summary>
        private Window1 m_wizWindow;
        /// <summary>
        /// Step being edited; handlers write into it directly, and UpdateDescriptiveText reads the
        /// step, not the controls.
        /// </summary>
        private SequenceStep m_step;


        public WindowSpecifyStepWithMask(Window1 wizWindow, StepType stepType, SequenceStep step)
        {
            m_step = step;
            // StepType comes from the caller and replaces whatever the passed step held.
            m_step.StepType = stepType;

            m_wizWindow = wizWindow;

            // Initialize all components from the Markup file
            InitializeComponent();

            // The titles set here are also what btnStepHelp_Click searches for DETECT, REMOVE or
            // DISABLE to pick a help topic; other step types keep the title set by
            // InitializeComponent.
            switch (stepType)
            {
                case StepType.InterruptDetect:
                    this.Title = "Specify Interrupt Detect Step";
                    break;

                case StepType.InterruptQuisce:
                    this.Title = "Specify Interrupt Remove Step";
                    break;

                case StepType.FailSafe:
                    this.Title = "Specify Interrupt Disable Step";
                    break;
            }

            // First load GUI defaults from m_step
            if (m_step.AccessType == SequenceStepAccessType.Read)
                lbAccessType.SelectedIndex = 0;
            // The list indices used here (Read 0, Compare 1, Write 2, NotEqualsCompare 3, MaskedRW
            // 4) must equal the enum's numeric values, because AccessType_Changed casts
            // SelectedIndex straight back to SequenceStepAccessType.
            if (m_step.AccessType == SequenceStepAccessType.Compare)
                lbAccessType.SelectedIndex = 1;
            if (m_step.AccessType == SequenceStepAccessType.Write)
                lbAccessType.SelectedIndex = 2;
            if (m_step.AccessType == SequenceStepAccessType.NotEqualsCompare)
                lbAccessType.SelectedIndex = 3;
            if (m_step.AccessType == SequenceStepAccessType.MaskedRW)
                lbAccessType.SelectedIndex = 4;

            // Force this even in case indices are already correct
            AccessType_Changed(null, null);

            // Only widths 8, 16 and 32 select an entry; lbDataWidth_SelectionChanged turns the
            // index back into a width.
            if (m_step.DataWidth == 8)
                lbDataWidth.SelectedIndex = 0;
            if (m_step.DataWidth == 16)
                lbDataWidth.SelectedIndex = 1;
            if (m_step.DataWidth == 32)
                lbDataWidth.SelectedIndex = 2;

            // BarNum doubles as the lbBar index, and BarNumToString maps it back to a name for the
            // preview.
            this.lbBar.SelectedIndex = m_step.BarNum;
            this.maskedtbSpaceOffset.Text = m_step.ByteOffset;
            this.maskedtbWriteCompareValue.Text = m_step.WriteCompareValue;

            this.cbUseStaticMask.IsChecked = m_step.UseStaticMask;
            this.maskedtbMask.Text = m_step.StaticMask;
            this.cbInvertMask.IsChecked = m_step.InvertMask;
            this.lbDynMaskBar.SelectedIndex = m_step.DynamicMaskBarNum;
            this.maskedtbDynMaskOffset.Text = m_step.DynamicMaskOffset;


            // Attach event handlers
            this.cbUseStaticMask.Checked += new RoutedEventHandler(this.cbUseStaticMask_Checked);
            this.cbUseStaticMask.Unchecked += new RoutedEventHandler(this.cbUseStaticMask_Checked);
            // These handlers are attached only after the saved values are loaded, so loading them
            // runs none of them and writes nothing back into m_step.
            this.lbAccessType.SelectionChanged += new SelectionChangedEventHandler(this.AccessType_Changed);
            this.lbBar.SelectionChanged += new SelectionChangedEventHandler(this.Bar_Changed);
            this.lbDynMaskBar.SelectionChanged += new SelectionChangedEventHandler(this.lbDynMaskBar_Changed);

            // Force the text to be updated.
            // Needed for case in which values simply match the defaults (e.g. STEP_MASKED_ACCESS_6W_W0_01)
            UpdateDescriptiveText();
        }


        /// <summary>
        /// 0 to 5 give BAR0 to BAR5, e.g. 3 gives "BAR3"; any larger number, e.g. 6, gives "CFG".
        /// </summary>
        private string BarNumToString(int barNum)
        {
            if (barNum <= 5)
                return string.Format("BAR{0:D}", barNum);
            else
                return "CFG";
        }
        


        /// <summary>
        /// Builds the preview from m_step alone, choosing the text by access type and, for the
        /// masked types, by UseStaticMask first and InvertMask second. E.g. Read with width 32,
        /// BarNum 2 and offset "10" gives "Read32 BAR2:10". An access type outside the five cases
        /// leaves the previous text in place.
        /// </summary>
        private void UpdateDescriptiveText()
        {
            int dataWidth = m_step.DataWidth;
            switch (m_step.AccessType)
            {
                case SequenceStepAccessType.Read:
                    this.tbPseudoCode.Text = string.Format(
                        "Read{0:D} {1}:{2}", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset);
                    break;

                case SequenceStepAccessType.Compare:
                    // A static mask takes precedence; InvertMask only changes the text when the
                    // dynamic mask is in use.
                    if (m_step.UseStaticMask)
                        this.tbPseudoCode.Text = string.Format(
                        "Read{0:D} {1}:{2} EQUALS? ( {3} & StaticMask {4} )", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, m_step.StaticMask);
                    else
                    if (m_step.InvertMask)
                        this.tbPseudoCode.Text = string.Format(
                        "Read{0:D} {1}:{2} EQUALS? {3} & ~(DynamicMask @ {4}:{5}))", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, BarNumToString(m_step.DynamicMaskBarNum), m_step.DynamicMaskOffset);
                    else
                        this.tbPseudoCode.Text = string.Format(
                        "Read{0:D} {1}:{2} EQUALS? {3} & (DynamicMask @ {4}:{5})", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, BarNumToString(m_step.DynamicMaskBarNum), m_step.DynamicMaskOffset);
                    break;

                case SequenceStepAccessType.Write:
                    this.tbPseudoCode.Text = string.Format(
                        "Write{0:D} {1} to {2}:{3}", dataWidth, m_step.WriteCompareValue, BarNumToString(m_step.BarNum), m_step.ByteOffset);
                    break;

                case SequenceStepAccessType.MaskedRW:
                    // The same bar and offset appear twice because the value is written back where
                    // it was read; the write/compare value is not part of this text.
                    if (m_step.UseStaticMask)
                        this.tbPseudoCode.Text = string.Format(
                        "Set x = Read{0:D} {1}:{2} then Write x & StaticMask {3} to {1}:{2}", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.StaticMask);
                    else
                        if (m_step.InvertMask)
                            this.tbPseudoCode.Text = string.Format(
                            "Set x = Read{0:D} {1}:{2}; then Write (x & ~(DynamicMask @ {4}:{5}) to {1}:{2}", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, BarNumToString(m_step.DynamicMaskBarNum), m_step.DynamicMaskOffset);
                        else
                            this.tbPseudoCode.Text = string.Format(
                            "Set x = Read{0:D} {1}:{2}; then Write (x & (DynamicMask @ {4}:{5}) to {1}:{2}", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, BarNumToString(m_step.DynamicMaskBarNum), m_step.DynamicMaskOffset);
                    break;

                case SequenceStepAccessType.NotEqualsCompare:
                    if (m_step.UseStaticMask)
                        this.tbPseudoCode.Text = string.Format(
                        "Read{0:D} {1}:{2} NOTEQUALS? ({3} & {4}", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, m_step.StaticMask);
                    else
                        if (m_step.InvertMask)
                            this.tbPseudoCode.Text = string.Format(
                            "Read{0:D} {1}:{2} NOTEQUALS? ({3} & ~(DynamicMask @ {4}:{5})", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, BarNumToString(m_step.DynamicMaskBarNum), m_step.DynamicMaskOffset);
                        else
                            this.tbPseudoCode.Text = string.Format(
                            "Read{0:D} {1}:{2} NOTEQUALS? ({3} & DynamicMask @ {4}:{5}", dataWidth, BarNumToString(m_step.BarNum), m_step.ByteOffset, m_step.WriteCompareValue, BarNumToString(m_step.DynamicMaskBarNum), m_step.DynamicMaskOffset);
                    break;

                default:
                    break;
            }
        }



        /// <summary>
        /// Also called directly from the constructor with null sender and e, so it reads only the
        /// list's selection.
        /// </summary>
        private void AccessType_Changed(object sender, RoutedEventArgs e)
        {
            SequenceStepAccessType accessType = (SequenceStepAccessType)this.lbAccessType.SelectedIndex;
            // Enabled by default and turned off only for Read and MaskedRW, which take no write or
            // compare value.
            this.maskedtbWriteCompareValue.IsEnabled = true;

            switch (accessType)
            {
                case SequenceStepAccessType.Read:
                    this.maskedtbMask.IsEnabled = false;
                    this.maskedtbWriteCompareValue.IsEnabled = false;
                    this.gbIntMaskContainer.IsEnabled = false;
                    break;

                case SequenceStepAccessType.Compare:
                    this.maskedtbMask.IsEnabled = true;
                    this.gbIntMaskContainer.IsEnabled = true;
                    break;

                case SequenceStepAccessType.Write:
                    this.maskedtbMask.IsEnabled = false;
                    this.gbIntMaskContainer.IsEnabled = false;
                    break;

                case SequenceStepAccessType.MaskedRW:
                    this.maskedtbMask.IsEnabled = true;
                    this.gbIntMaskContainer.IsEnabled = true;
                    this.maskedtbWriteCompareValue.IsEnabled = false;
                    break;

                case SequenceStepAccessType.NotEqualsCompare:
                    this.maskedtbMask.IsEnabled = true;
                    this.gbIntMaskContainer.IsEnabled = true;
                    break;
            }

            // Must be stored before UpdateDescriptiveText runs, since that method reads the type
            // from m_step rather than from the list.
            m_step.AccessType = accessType;

            UpdateMaskGui();
            UpdateDescriptiveText();
        } // AccessType_Changed()


        /// <summary>
        /// Chooses between the static and dynamic mask groups from m_step.UseStaticMask, but only
        /// while gbIntMaskContainer is enabled; when it is disabled, the inner groups keep their
        /// last state.
        /// </summary>
        private void UpdateMaskGui()
        {
            if (this.gbIntMaskContainer.IsEnabled)
            {
                this.gbIntMaskGeneral.IsEnabled = true;
                if (m_step.UseStaticMask)
                {
                    this.gbStaticMask.IsEnabled = true;
                    this.gbDynamicMask.IsEnabled = false;
                }
                else
                {
                    this.gbStaticMask.IsEnabled = false;
                    this.gbDynamicMask.IsEnabled = true;
                }
            }
        } // UpdateMaskGui()


        /// <summary>
        /// Closes without calling AddStep, so the step is not added to the wizard.
        /// </summary>
        private void btnStepCancel_Click(object sender, RoutedEventArgs e)
        {
            this.m_wizWindow.IsEnabled = true;
            this.Close();
        } // btnStepCancel_Click()


        private void btnStepOK_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure, leaving the dialog open; only
            // emptiness is tested, not the format of the text.
            if (maskedtbSpaceOffset.Text.Length < 1)
            {
                MessageBox.Show("You must specify a valid Address Space offset.");
                return;
            }

            // Fields disabled for the current access type are skipped, e.g. Read needs only the
            // offset.
            if (this.maskedtbWriteCompareValue.IsEnabled && maskedtbWriteCompareValue.Text.Length < 1)
            {
                MessageBox.Show("For Writes and Compares, you must specify a valid Write or Compare Value.");
                return;
            }

            if (this.maskedtbMask.IsEnabled && maskedtbMask.Text.Length < 1)
            {
                MessageBox.Show("For operations that use a mask, you must specify a valid mask value.");
                return;
            }


            // The step is handed over only after all three checks have passed.
            m_wizWindow.IsEnabled = true;
            m_wizWindow.AddStep(m_step);
            this.Close();
        } // btnStepOK_Click()




        /// <summary>
        /// Re-enables and refocuses the wizard as this window closes; it never cancels the close.
        /// </summary>
        private void WindowStep_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_wizWindow.IsEnabled = true;
            m_wizWindow.Focus();
        } // WindowStep_Closing()


        /// <summary>
        /// Hiding and re-showing the window makes WPF redraw it; this runs before the static-mask
        /// box is set back to checked.
        /// </summary>
        private void Repaint()
        {
            this.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Visible;
        }



        /// <summary>
        /// Handles both Checked and Unchecked. Unchecking is refused: the user is told that only
        /// static masks are supported, and the box is set back to true, which raises Checked and
        /// re-enters this method through the first branch.
        /// </summary>
        private void cbUseStaticMask_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbUseStaticMask.IsChecked == true)
            {
                // We want to disable anything but static masks in the UI.

                m_step.UseStaticMask = true;
                // Sets the individual static and dynamic mask controls directly, because
                // UpdateMaskGui only sets the group boxes.
                this.gbStaticMask.IsEnabled = true;
                this.maskedtbMask.IsEnabled = true;
                this.gbDynamicMask.IsEnabled = false;
                this.lbDynMaskBar.IsEnabled = false;
                this.maskedtbDynMaskOffset.IsEnabled = false;
            }
            else 
            {
                System.Windows.Forms.MessageBox.Show("At this time, only Static Mask capability is supported");
                this.Repaint();
                this.cbUseStaticMask.IsChecked = true;
            }

            UpdateMaskGui();
            UpdateDescriptiveText();
        }


        private void Bar_Changed(object sender, RoutedEventArgs e)
        {
            // The list index is the bar number, as BarNumToString expects.
            m_step.BarNum = this.lbBar.SelectedIndex;
            UpdateDescriptiveText();
        }


        private void lbDataWidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0, 1 and 2 give 1 << 3, 1 << 4 and 1 << 5, that is 8, 16 and 32, matching the
            // order the constructor uses.
            m_step.DataWidth = 1 << (3 + this.lbDataWidth.SelectedIndex);
            UpdateDescriptiveText();
        }


        private void SpaceOffset_Changed(object sender, RoutedEventArgs e)
        {
            // The text is stored verbatim without parsing, so the preview shows exactly what was
            // typed.
            m_step.ByteOffset = this.maskedtbSpaceOffset.Text;
            UpdateDescriptiveText();
        }


        private void StaticMask_Changed(object sender, RoutedEventArgs e)
        {
            m_step.StaticMask = this.maskedtbMask.Text;
            UpdateDescriptiveText();
        }


        private void WriteCompareValue_Changed(object sender, RoutedEventArgs e)
        {
            m_step.WriteCompareValue = this.maskedtbWriteCompareValue.Text;
            UpdateDescriptiveText();
        }


        private void lbDynMaskBar_Changed(object sender, RoutedEventArgs e)
        {
            // Same mapping as lbBar: the index is the dynamic mask's bar number.
            m_step.DynamicMaskBarNum = this.lbDynMaskBar.SelectedIndex;
            UpdateDescriptiveText();
        }


        private void DynMaskOffset_Changed(object sender, RoutedEventArgs e)
        {
            m_step.DynamicMaskOffset = this.maskedtbDynMaskOffset.Text;
            UpdateDescriptiveText();
        }


        private void cbInvertMask_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the box state rather than assuming it is checked, which lets the Unchecked
            // handler simply forward here.
            m_step.InvertMask = cbInvertMask.IsChecked == true;

            UpdateMaskGui();
            UpdateDescriptiveText();
        }


        private void cbInvertMask_Unchecked(object sender, RoutedEventArgs e)
        {
            this.cbInvertMask_Checked(sender, e);
        }


        private void btnStepHelp_Click(object sender, RoutedEventArgs e)
        { //Help button pushed
            System.Windows.Forms.Control ctl = null; //passed to ShowHelp - required but not usually significant
            // ShowHelp does not read the control argument.
            WizardHelp wh = new WizardHelp();
            // The topic is picked from the window title set in the constructor; a title containing
            // none of the three words opens no help.
            if (Title.ToUpper().IndexOf("DETECT") >= 0)
            {   //Specify Interrupt Detect Step help
                wh.ShowHelp(ctl, "Specify%20Interrupt%20Detect%20Step.htm");
            }
            else if (Title.ToUpper().IndexOf("REMOVE") >= 0)
            {   //Specify Interrupt Remove Step help
                wh.ShowHelp(ctl, "Specify%20Interrupt%20Remove%20Step.htm");
            }
            else if (Title.ToUpper().IndexOf("DISABLE") >= 0)
            {   //Specify Interrupt Disable Step help
                wh.ShowHelp(ctl, "Specify%20Interrupt%20Disable%20Step.htm");
            }
        } //btnStepHelp_Click
    } // class WindowSpecifyStepWithMask
} // namespace ModularDriverWizard
