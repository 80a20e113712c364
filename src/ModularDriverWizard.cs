/*
 * Drives a multi-page WPF wizard that collects a PCI/PXIe device's IDs and its interrupt-detect,
 * quiesce, disarm and geographical-address register step sequences. From these it writes a driver
 * .inf built from a template and a module .ini description, and copies the kernel driver and
 * resources files into a chosen folder. wizard_SelectedPageChanging is the hub: it validates each
 * page, picks the next page, moves one shared 7-by-6 grid of TextBlocks between the four
 * step-editing pages, and triggers file creation. Step lists are held as Steps objects, and
 * StepToString and StringToStep convert steps to and from the text form used in both output files
 * and imported .ini files.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Wizard;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using PC.Core;
using System.Text.RegularExpressions;
using System.Security.Principal;
using Agilent.TMFramework.Connectivity;

namespace ModularDriverWizard
{
    public partial class Window1 : System.Windows.Window
    {
        /// <summary>
        /// Cell grid shared by all four step-editing pages. Row 0 holds the header TextBlocks
        /// declared in XAML. Rows 1 to 7 are created in the constructor and moved between grids by
        /// PopulateGrid and DepopulateGrid. nRows and nColumns are constants, so declaring them
        /// after this field is fine.
        /// </summary>
        private TextBlock[,] tb = new TextBlock[nRows, nColumns];
        /// <summary>
        /// Grid rows including the header row; data rows run from 1 to nRows-1.
        /// </summary>
        private const int nRows = 8;
        /// <summary>
        /// Number of step rows visible at once, which is nRows minus the header row. Scrolling and
        /// AddStep use it to keep the selected step in view.
        /// </summary>
        private const int nDisplayRows = 7;
        private const int nColumns = 6;
        /// <summary>
        /// These four names are relative, so they resolve against the process's current directory.
        /// This holds both for the constructor's existence checks and for the later reads and
        /// copies.
        /// </summary>
        private string m_templateInfFile = "agPcieDriverTemplate.inf";
        private string m_kernelDriverFile = "agModInst.sys";
        private string m_kernelDriverFileX64 = "agModInstX64.sys";
        private string m_kernelResourcesDll = "agModInstResources.dll";
        /// <summary>
        /// Cleared when any prerequisite file is missing. wizard_SelectedPageChanging then cancels
        /// every page change, so the user can only cancel the wizard.
        /// </summary>
        private bool FoundPrerequisites = true;
        /// <summary>
        /// Placeholder vendor values. The Vendor ID page refuses to continue while the vendor name
        /// still equals this default.
        /// </summary>
        private const string m_defaultVendorName = "VendorName";
        private const string m_defaultVendorID = "FFFF";
        /// <summary>
        /// Decides between fixed, locked vendor values and editable defaults. In CreateIniFile it
        /// also decides whether the interrupt sequences are left out when the status-register
        /// mechanism is checked.
        /// </summary>
        private bool m_IsForAgilentUsers = false;
        private string m_AgilentVendorName = "Agilent Technologies";
        private string m_AgilentVendorID = "15BC";
        /// <summary>
        /// Sequence currently shown on the interrupt-detect page; it is one of the entries of
        /// m_interruptDetectSequences and is swapped when the sequence list box selection changes.
        /// </summary>
        private Steps m_interruptDetectSteps;
        private Steps m_interruptRemoveSteps;
        private Steps m_interruptFailSafeSteps;
        private Steps m_readGeographicAddressSteps;
        /// <summary>
        /// One Steps object per interrupt-detect sequence, in list-box order. Index 0 is the
        /// initial sequence and cannot be removed.
        /// </summary>
        private ArrayList m_interruptDetectSequences;

        /// <summary>
        /// Both strings end in a comma because they are concatenated directly into the
        /// comma-separated HKR lines of the .inf.
        /// </summary>
        private string IntSequenceSubkeyString = "InterruptDetectQuiesce,";
        private string RegFlagForString = "0x00010000,";

        /// <summary>
        /// List that AddStep, row clicks and scrolling act on. It is set when a step page is
        /// entered, when a sequence is selected, or when an add or edit button is pressed.
        /// </summary>
        private Steps m_stepsBeingEdited;
        /// <summary>
        /// Set by the add and edit buttons before the step window opens. AddStep reads it to decide
        /// where a new step goes.
        /// </summary>
        private StepOperation m_StepOperation;
        private String m_UserDocumentsDir;
        /// <summary>
        /// Lines of the .ini file chosen for import, or null if none. ValidateIniFile reads it to
        /// find sections, and CreateIniFile copies its FunctionList and Type lines.
        /// </summary>
        private String[] importedINIFile;
        /// <summary>
        /// True from the moment DPInst is launched until the Files Created page sees that the
        /// process has exited.
        /// </summary>
        bool m_DPInstStarted = false;
        /// <summary>
        /// Set once the registry entry is added or DPInst is launched; it decides whether the last
        /// page offers a reboot.
        /// </summary>
        bool m_AddedRegistryKeyOrRanDPInst = false;
        System.Diagnostics.Process pDPInst;

        /// <summary>
        /// Wires the event handlers, creates the four step lists, and checks that the template and
        /// driver files exist. It then sets the default output folder and builds rows 1 to 7 of the
        /// shared cell grid. Any exception is shown in a message box, and the window still opens.
        /// </summary>
        public Window1()
        {
            try
            {
                this.InitializeComponent();

                tbAgilentConfidential.Visibility = Visibility.Hidden;

                wizard.Help += new RoutedEventHandler(wizard_Help);
                // With the stack sequence, Back returns to the page actually visited before. This
                // matters because the page-changing handler jumps over pages that do not apply.
                wizard.PageSequenceType = WizardPageSequenceType.Stack;
                // Checked and Unchecked share one handler that reads IsChecked, so both states are
                // covered by a single method.
                cbUsesInterruptStatus.Checked += new RoutedEventHandler(cbUsesInterruptStatus_Checked);
                cbUsesInterruptStatus.Unchecked += new RoutedEventHandler(cbUsesInterruptStatus_Checked);
                mtbInterruptStatusOffset.TextChanged += new System.EventHandler<ActiproSoftware.Windows.StringPropertyChangedRoutedEventArgs>(mtbInterruptStatusOffset_TextChanged);
                this.lbxInterruptStatusBar.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lbxInterruptStatusBar_SelectionChanged);
                mtbDmaInterruptStatusOffset.TextChanged += new System.EventHandler<ActiproSoftware.Windows.StringPropertyChangedRoutedEventArgs>(mtbDmaInterruptStatusOffset_TextChanged);
                this.cbxDmaInterruptStatus.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cbxDmaInterruptStatus_SelectionChanged);

                cbNonDmaInterrupts.Checked += new RoutedEventHandler(cbNonDmaInterrupts_Checked);
                cbNonDmaInterrupts.Unchecked += new RoutedEventHandler(cbNonDmaInterrupts_Checked);
                cbDmaInterrupts.Checked += new RoutedEventHandler(cbDmaInterrupts_Checked);
                cbDmaInterrupts.Unchecked += new RoutedEventHandler(cbDmaInterrupts_Checked);

                m_interruptFailSafeSteps = new Steps();
                m_interruptDetectSteps = new Steps();
                m_readGeographicAddressSteps = new Steps();
                m_interruptRemoveSteps = new Steps();

                // The list starts with the single detect sequence shown as Sequence 0, so
                // m_interruptDetectSteps and entry 0 are the same object.
                m_interruptDetectSequences = new ArrayList();
                m_interruptDetectSequences.Add(m_interruptDetectSteps);
                this.lbInterruptDetectSequence.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lbInterruptDetectSequence_SelectionChanged);

                // check for prerequisites
                if (!File.Exists(m_templateInfFile))
                {
                    // Each missing file is reported separately, so several message boxes can
                    // appear. The wizard stays open but cannot move past its current page.
                    FoundPrerequisites = false;
                    System.Windows.Forms.MessageBox.Show(String.Format("Cannot find {0}. Cancel the Wizard and try re-installing Agilent IO Libraries.", m_templateInfFile));
                    Repaint();
                }
                if (!File.Exists(m_kernelDriverFile))
                {
                    FoundPrerequisites = false;
                    System.Windows.Forms.MessageBox.Show(String.Format("Cannot find {0}. Cancel the Wizard and try re-installing Agilent IO Libraries.", m_kernelDriverFile));
                    Repaint();
                }
                if (!File.Exists(m_kernelDriverFileX64))
                {
                    FoundPrerequisites = false;
                    System.Windows.Forms.MessageBox.Show(String.Format("Cannot find {0}. Cancel the Wizard and try re-installing Agilent IO Libraries.", m_kernelDriverFileX64));
                    Repaint();
                }
                if (!File.Exists(m_kernelResourcesDll))
                {
                    FoundPrerequisites = false;
                    System.Windows.Forms.MessageBox.Show(String.Format("Cannot find {0}. Cancel the Wizard and try re-installing Agilent IO Libraries.", m_kernelResourcesDll));
                    Repaint();
                }

                mtbDeviceModelName.TextChanged += new System.EventHandler<ActiproSoftware.Windows.StringPropertyChangedRoutedEventArgs>(mtbDeviceModelName_TextChanged);
                this.wizard.SelectedPageChanging += new System.EventHandler<ActiproSoftware.Windows.Controls.Wizard.WizardSelectedPageChangeEventArgs>(this.wizard_SelectedPageChanging);

                // Personal resolves to the user's Documents folder. The default output folder is a
                // subfolder of it named after the current file-name prefix.
                m_UserDocumentsDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                this.tbDirName.Text = m_UserDocumentsDir + "\\" + this.mtbFileNamePrefix.Text;

                UpdateStorageLocationPaths();

                // Row 0 reuses the header TextBlocks from XAML. Their widths become the widths of
                // the cells created below them.
                tb[0, 0] = tbAccess;
                tb[0, 1] = tbWidth;
                tb[0, 2] = tbSpace;
                tb[0, 3] = tbOffset;
                tb[0, 4] = tbMask;
                tb[0, 5] = tbValue;

                // The row and column counts come from gridInterruptDetect's XAML definitions. That
                // grid must therefore have at most nRows rows and nColumns columns, or the tb
                // indexing throws.
                for (int r = 1; r < gridInterruptDetect.RowDefinitions.Count; r++)
                {
                    for (int c = 0; c < gridInterruptDetect.ColumnDefinitions.Count; c++)
                    {
                        tb[r, c] = new TextBlock();
                        tb[r, c].Height = tbAccess.Height;
                        tb[r, c].Background = Brushes.White;
                        tb[r, c].Width = tb[0, c].Width;

                        // Each data row gets its own handler, so a click knows which display row
                        // (1 to 7) was hit without inspecting the sender.
                        if (r == 1)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row1_MouseLeftButtonDown);
                        }
                        if (r == 2)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row2_MouseLeftButtonDown);
                        }
                        if (r == 3)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row3_MouseLeftButtonDown);
                        }
                        if (r == 4)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row4_MouseLeftButtonDown);
                        }
                        if (r == 5)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row5_MouseLeftButtonDown);
                        }
                        if (r == 6)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row6_MouseLeftButtonDown);
                        }
                        if (r == 7)
                        {
                            tb[r, c].MouseLeftButtonDown += new MouseButtonEventHandler(this.Row7_MouseLeftButtonDown);
                        }
                        // Grid.Row and Grid.Column are attached properties stored on the cell
                        // itself, so they still apply when the cells are later added to any of the
                        // four grids.
                        Grid.SetRow(tb[r, c], r);
                        Grid.SetColumn(tb[r, c], c);
                    }
                }
            }
            catch (Exception exc)
            {
                // Setup errors are reported and not rethrown, so the window is still constructed.
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Checks whether the current process token is in the Administrators role. Under UAC an
        /// unelevated token reports false even for an administrator account. Called when leaving
        /// the Welcome page, because later steps write under HKLM and install a driver.
        /// </summary>
        internal bool IsRunAsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal currentPrincipal = new WindowsPrincipal(identity);
            return currentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        #region stuff related to help
        /// <summary>
        /// Opens the help topic that matches the selected page's XAML name. Topic file names keep
        /// their spaces encoded as %20. A page not listed here opens no help.
        /// </summary>
        private void wizard_Help(object sender, RoutedEventArgs e)
        {
            ActiproSoftware.Windows.Controls.Wizard.WizardPage page = wizard.SelectedPage;

            System.Windows.Forms.Control owner = null;
            WizardHelp myWizardHelp = new WizardHelp();

            if (page.Name == "Page_Welcome")
            {
                myWizardHelp.ShowHelp(owner, "Welcome.htm");
            }
            else if (page.Name == "Page_SpecifyDevice")
            {
                myWizardHelp.ShowHelp(owner, "Specify%20Hardware.htm");
            }
            else if (page.Name == "Page_VendorID_DeviceID")
            {
                myWizardHelp.ShowHelp(owner, "Enter%20Vendor%20and%20Device%20Information.htm");
            }
            else if (page.Name == "Page_Subsystem_VendorID_Subsystem_ID")
            {
                myWizardHelp.ShowHelp(owner, "Enter%20Subsystem%20Vendor%20ID%20and%20Subsystem%20ID%20Information.htm");
            }
            else if (page.Name == "Page_SpecifyAcrLocation")
            {
                myWizardHelp.ShowHelp(owner, "Specify%20Signature%20ACR%20Location.htm");
            }
            else if (page.Name == "Page_AgilentDma")
            {
                myWizardHelp.ShowHelp(owner, "Agilent%20DMA.htm");
            }
            else if (page.Name == "Page_PerChannelDmaInfo")
            {
                myWizardHelp.ShowHelp(owner, "Enter%20DMA%20Channel%20Information.htm");
            }
            else if (page.Name == "Page_UsesAgilentInterruptStatus")
            {
                myWizardHelp.ShowHelp(owner, "Agilent%20Device%20Interrupt%20Handling.htm");
            }
            else if (page.Name == "Page_InterruptDetect")
            {
                myWizardHelp.ShowHelp(owner, "Interrupt%20Detection.htm");
            }
            else if (page.Name == "Page_InterruptRemove")
            {
                myWizardHelp.ShowHelp(owner, "Interrupt%20Removal.htm");
            }
            else if (page.Name == "Page_InterruptFailSafe")
            {
                myWizardHelp.ShowHelp(owner, "Interrupt%20Disable.htm");
            }
            else if (page.Name == "Page_GeographicalAddress")
            {
                myWizardHelp.ShowHelp(owner, "PXIe%20Read%20Geographical%20Address%20Step.htm");
            }
            else if (page.Name == "Page_ModelNameAndPath")
            {
                myWizardHelp.ShowHelp(owner, "Enter%20Model%20Name%20and%20Path.htm");
            }
            else if (page.Name == "Page_FilesCreated")
            {
                myWizardHelp.ShowHelp(owner, "Files%20Created.htm");
            }
            else if (page.Name == "Page_Last")
            {
                myWizardHelp.ShowHelp(owner, "Wizard%20Completed.htm");
            }
            return;
        }
        #endregion
        /// <summary>
        /// Shows the full paths of both driver copies. For folder D:\Work\MyModule and prefix
        /// MyModule, the 64-bit one is D:\Work\MyModule\MyModuleX64.sys. Entering the Model Name
        /// page later overwrites these boxes with bare file names.
        /// </summary>
        private void UpdateStorageLocationPaths()
        {
            tbNewKernelDriverName.Text = tbDirName.Text + "\\" + mtbFileNamePrefix.Text + ".sys";
            tbNewKernelDriverX64Name.Text = tbDirName.Text + "\\" + mtbFileNamePrefix.Text + "X64.sys";
        }

        /// <summary>
        /// Keeps the file-name prefix equal to the trimmed model name and renames the last segment
        /// of the output folder to match. For example D:\Work\Old with model New becomes
        /// D:\Work\New. Folder text without a backslash is left alone.
        /// </summary>
        private void mtbDeviceModelName_TextChanged(object sender, RoutedEventArgs e)
        {
            mtbFileNamePrefix.Text = mtbDeviceModelName.Text.Trim();
            int index = tbDirName.Text.LastIndexOf('\\');
            if (index >= 0)
            {
                string directoryOnly = tbDirName.Text.Substring(0, index);
                directoryOnly += "\\";
                directoryOnly += mtbFileNamePrefix.Text;
                this.tbDirName.Text = directoryOnly;
            }
            UpdateStorageLocationPaths();
        }
        /// <summary>
        /// Switches the interrupt-detect page to the chosen sequence. When the selection is cleared
        /// (index -1, for example after items are removed), it selects item 0 instead, which raises
        /// this event again.
        /// </summary>
        private void lbInterruptDetectSequence_SelectionChanged(object sender, RoutedEventArgs e)
        {
            int seqIndex = this.lbInterruptDetectSequence.SelectedIndex;

            if (seqIndex < 0)
            {
                seqIndex = 0;
                this.lbInterruptDetectSequence.SelectedIndex = 0;
            }

            Steps s = (Steps)m_interruptDetectSequences[seqIndex];
            // Both m_interruptDetectSteps and m_stepsBeingEdited must point at the selected
            // sequence, so that the add, edit and delete buttons and the Next validation all act
            // on it.
            this.m_interruptDetectSteps = (Steps)m_interruptDetectSequences[this.lbInterruptDetectSequence.SelectedIndex];
            m_stepsBeingEdited = m_interruptDetectSteps;
            this.UpdateGridTextBlocks(s);
        }
        /// <summary>
        /// Runs when leaving the Model Name page, before CreateFiles. It rejects a model name with
        /// characters illegal in file names, creates the output folder, removes an existing .inf
        /// there and an existing .ini, and checks that the .inf can be written. It returns false
        /// after showing a message at the first failure.
        /// </summary>
        private bool ValidateModelNameAndPath()
        {

            string modelName = mtbDeviceModelName.Text.Trim();
            // The model name becomes the file-name prefix, so characters invalid in file names are
            // rejected.
            char[] illegalChars = Path.GetInvalidFileNameChars();

            for (int i = 0; i < illegalChars.Length; i++)
            {
                if (modelName.Contains(illegalChars[i]))
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("ModuleName \"{0}\" has illegal character:{1}", modelName, illegalChars[i]));
                    Repaint();
                    return false;
                }
            }
            if (!Directory.Exists(tbDirName.Text))
            {
                try
                {
                    Directory.CreateDirectory(tbDirName.Text);
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} trying to create directory {1}.",
                        e.Message, tbDirName.Text));
                    Repaint();
                    return false;
                }
            }
            // Removing the old .inf first means the test write below starts from a fresh file.
            string newInfFile = tbDirName.Text + "\\" + tbNewInfName.Text;
            if (File.Exists(newInfFile))
            {
                try
                {
                    File.Delete(newInfFile);
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} trying to delete file {1}.",
                        e.Message, newInfFile));
                    Repaint();
                    return false;
                }
            }
            // tbNewIniName holds a bare file name, so this path is relative to the process's
            // current directory rather than to the output folder.
            string newIniFileInLocalDir = tbNewIniName.Text;
            if (File.Exists(newIniFileInLocalDir))
            {
                try
                {
                    File.Delete(newIniFileInLocalDir);
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} trying to delete file {1}.",
                        e.Message, newIniFileInLocalDir));
                    Repaint();
                    return false;
                }
            }
            /* test for CreateInfFile flow */
            try
            {
                // Writes and then deletes a throwaway .inf in the output folder, so a permission
                // or path problem shows up on this page before any real file is created.
                StreamWriter sw;
                sw = new StreamWriter(tbDirName.Text + "\\" + tbNewInfName.Text); // note: append not enabled
                if (sw == null)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Error creating file {0}.",
                            tbNewInfName.Text));
                    Repaint();
                    return false;
                }
                sw.WriteLine("; This is an Agilent IO Library Driver Wizard created file.");
                sw.WriteLine("; It is an INF file used to associate the kernel driver with a module or chassis.");
                sw.WriteLine("; ");
                sw.Close();
                File.Delete(newInfFile);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} creating file {1}.",
                    e.Message, tbNewInfName.Text));
                Repaint();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the shared cells (rows 1 and up) from a grid. A WPF element can have only one
        /// parent, so the cells must leave the old page's grid before PopulateGrid adds them to the
        /// next one.
        /// </summary>
        private void DepopulateGrid(Grid grid)
        {
            for (int r = 1; r < grid.RowDefinitions.Count; r++)
            {
                for (int c = 0; c < grid.ColumnDefinitions.Count; c++)
                {
                    grid.Children.Remove(tb[r, c]);
                }
            }
        }
        /// <summary>
        /// Adds the shared cells to a grid. The loop bounds come from that grid's own definitions,
        /// so each step grid must match the shape of gridInterruptDetect.
        /// </summary>
        private void PopulateGrid(Grid grid)
        {
            for (int r = 1; r < grid.RowDefinitions.Count; r++)
            {
                for (int c = 0; c < grid.ColumnDefinitions.Count; c++)
                {
                    grid.Children.Add(tb[r, c]);
                }
            }

        }
        /// <summary>
        /// Adds 0x for display, so "1F" becomes "0x1F". Null or empty values are returned as they
        /// are, which keeps blank fields blank.
        /// </summary>
        private string AddHexPrefix(string s)
        {
            if (String.IsNullOrEmpty(s))
                return s;
            if (s.Length == 0)
                return s;
            return "0x" + s;
        }
        /// <summary>
        /// Turns an address-space number into a label: 0 to 5 give BAR0 to BAR5, and 6, the value
        /// StringToStep stores for CFG, gives CFG.
        /// </summary>
        private string BarNumToString(int barNum)
        {
            if (barNum <= 5)
            {
                return String.Format("BAR{0:D}", barNum);
            }
            return "CFG";
        }
        /// <summary>
        /// Fills display rows 1 to 7 from the step list, starting at IdxMappedToRow1. With
        /// IdxMappedToRow1 = 3, row 1 shows step 3 and row 7 shows step 9. Rows past the end of the
        /// list are blanked, and the row holding SelectedMapIdx is drawn white on dark blue.
        /// </summary>
        public void UpdateGridTextBlocks(Steps steps)
        {
            ArrayList al = steps.ArrayList;
            SequenceStep ss;

            for (int r = 1; r < nRows; r++)
            {
                // Blank rows are reset to black on white so a previous highlight does not linger
                // on them.
                if ((steps.IdxMappedToRow1 + r - 1) >= al.Count)
                {
                    tb[r, 0].Text = null;
                    tb[r, 1].Text = null;
                    tb[r, 2].Text = null;
                    tb[r, 3].Text = null;
                    tb[r, 4].Text = null;
                    tb[r, 5].Text = null;
                    for (int c = 0; c < nColumns; c++)
                    {
                        tb[r, c].Foreground = Brushes.Black;
                        tb[r, c].Background = Brushes.White;
                    }
                }
                else
                {
                    ss = (SequenceStep)al[steps.IdxMappedToRow1 + r - 1];

                    if (ss != null)
                    {

                        tb[r, 0].Text = ss.AccessString;
                        tb[r, 1].Text = ss.DataWidth.ToString();
                        tb[r, 2].Text = BarNumToString(ss.BarNum);
                        tb[r, 3].Text = AddHexPrefix(ss.ByteOffset);
                        tb[r, 4].Text = AddHexPrefix(ss.MaskString);
                        tb[r, 5].Text = AddHexPrefix(ss.ValueString);

                        // Highlight test in list indices, so the highlight stays on the same step
                        // while the view scrolls.
                        if (steps.SelectedMapIdx == (steps.IdxMappedToRow1 + r - 1))
                        {
                            for (int c = 0; c < nColumns; c++)
                            {
                                tb[r, c].Foreground = Brushes.White;
                                tb[r, c].Background = Brushes.DarkBlue;
                            }
                        }
                        else
                        {
                            for (int c = 0; c < nColumns; c++)
                            {
                                tb[r, c].Foreground = Brushes.Black;
                                tb[r, c].Background = Brushes.White;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Inserts a step into m_stepsBeingEdited according to m_StepOperation and refreshes the
        /// grid. An empty list always receives the step as its first, selected entry. With EditStep
        /// on a non-empty list nothing is inserted, and the grid is only redrawn.
        /// </summary>
        public void AddStep(SequenceStep newStep)
        {
            ArrayList alSteps = null;
            int idxInLogicalView;
            Steps steps = m_stepsBeingEdited;
            alSteps = steps.ArrayList;

            if (alSteps.Count == 0)
            {
                alSteps.Add(newStep);
                steps.IdxMappedToRow1 = 0;
                steps.SelectedMapIdx = 0;
                UpdateGridTextBlocks(steps);
                return;
            }
            idxInLogicalView = steps.SelectedMapIdx;

            // Adding after the selection moves the selection onto the new step and scrolls one row
            // if it would fall below row 7. Example: row 1 shows step 0 and step 6 is selected.
            // The new step becomes 7, maxIdxRow1 = 7 - 6 = 1, so IdxMappedToRow1 becomes 1 and the
            // new step appears on row 7.
            if (this.m_StepOperation == StepOperation.AddStepAfter)
            {
                // With no selection (SelectedMapIdx -1), this inserts at index 0 and selects it.
                alSteps.Insert(idxInLogicalView + 1, newStep);
                steps.SelectedMapIdx = steps.SelectedMapIdx + 1;
                int maxIdxRow1 = steps.SelectedMapIdx - (nDisplayRows-1);
                if (steps.IdxMappedToRow1 < maxIdxRow1)
                {
                    steps.IdxMappedToRow1 = steps.IdxMappedToRow1 + 1;
                }
            }
            else if (m_StepOperation == StepOperation.AddStepBefore)
            {
                // Inserting at the selected index pushes the old step down one place.
                // SelectedMapIdx is unchanged, so the highlight lands on the new step. Math.Max
                // turns no selection (-1) into an insertion at the top.
                alSteps.Insert(Math.Max(idxInLogicalView, 0), newStep);
            }
            this.UpdateGridTextBlocks(steps);
        }
        /// <summary>
        /// Returns the text after the first X in either case, so "0x1F" and "0X1F" both give "1F".
        /// Text without an X is returned whole.
        /// </summary>
        private String StripLeadingHexFormat(string s)
        {
            int posX = s.ToUpper().IndexOf("X");
            if (posX >= 0)
            {
                return s.Substring(posX + 1);
            }
            return s;
        }
        /// <summary>
        /// Parses one step in StepToString's text form into step. "C32 BAR0 0x10 0xFF 0x01" gives
        /// Compare, width 32, BarNum 0, ByteOffset "10", StaticMask "FF" and WriteCompareValue
        /// "01". Returns false after a message on an unknown type, width or space, or on more words
        /// than the type takes. Callers trim the text first, because leading whitespace would leave
        /// an empty first word.
        /// </summary>
        private bool StringToStep(string sStep, SequenceStep step, Boolean IsGeoAddrStep)
        {
            int i = 0;

            // Runs of whitespace become one space and everything is upper-cased. Splitting on a
            // single space then yields one word per field, and the comparisons below can use
            // upper-case literals.
            Regex replaceMultiSpacesWithSingleSpaces = new Regex(@"\s+");
            sStep = replaceMultiSpacesWithSingleSpaces.Replace(sStep, " ");
            sStep = sStep.ToUpper();
            String[] words = sStep.Split(' ');

            for (int j = 0; j < words.Length; j++)
            {
                String word = words[j];
                i = 0;

                // First word: an access letter followed by width digits, so M16 is a masked access
                // of 16 bits.
                if (j == 0)
                {
                    if (word[i] == 'R')
                    {
                        step.AccessType = SequenceStepAccessType.Read;
                    }
                    else if (word[i] == 'W')
                    {
                        step.AccessType = SequenceStepAccessType.Write;
                    }
                    else if (word[i] == 'C')
                    {
                        step.AccessType = SequenceStepAccessType.Compare;
                    }
                    else if (word[i] == 'M')
                    {
                        // The letter M is shared by masked read-modify-write and
                        // geographical-address reads. StepToString writes M for both, so the
                        // caller's flag decides which one is meant.
                        if (IsGeoAddrStep)
                        {
                            step.AccessType = SequenceStepAccessType.MaskedReadOfGeoAddr;
                        }
                        else
                        {
                            step.AccessType = SequenceStepAccessType.MaskedRW;
                        }
                    }
                    else if (word[i] == 'N')
                    {
                        step.AccessType = SequenceStepAccessType.NotEqualsCompare;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(String.Format("Unrecognized AccessType: {0}, step:{1}", word[i], sStep));
                        return false;
                    }
                    // i now points at the width digits that follow the access letter.
                    ++i;
                    if (word[i] == '8')
                    {
                        step.DataWidth = 8;
                        ++i;
                    }
                    else if ((word[i] == '1') && (word[i + 1] == '6'))
                    {
                        step.DataWidth = 16;
                        i += 2;
                    }
                    else if ((word[i] == '3') && (word[i + 1] == '2'))
                    {
                        step.DataWidth = 32;
                        i += 2;
                    }
                    else if ((word[i] == '6') && (word[i + 1] == '4'))
                    {
                        step.DataWidth = 64;
                        i += 2;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(String.Format("Unrecognized Data Width in .INI file step: {0}", sStep));
                        return false;
                    }
                }
                else if (j == 1)
                {
                    // Second word: the address space. CFG is stored as BarNum 6, which matches
                    // BarNumToString and StepToString.
                    if (word == "BAR0")
                    {
                        step.BarNum = 0;
                    }
                    else if (word == "BAR1")
                    {
                        step.BarNum = 1;
                    }
                    else if (word == "BAR2")
                    {
                        step.BarNum = 2;
                    }
                    else if (word == "BAR3")
                    {
                        step.BarNum = 3;
                    }
                    else if (word == "BAR4")
                    {
                        step.BarNum = 4;
                    }
                    else if (word == "BAR5")
                    {
                        step.BarNum = 5;
                    }
                    else if (word == "CFG")
                    {
                        step.BarNum = 6;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(String.Format("Unrecognized Address Space in .INI file step:{0}", sStep));
                        return false;
                    }
                }
                else if (j == 2)
                {
                    // Third word: the byte offset, kept as hex text without the 0x.
                    step.ByteOffset = StripLeadingHexFormat(word);
                }
                else if (j == 3)
                {
                    // Fourth word: a mask for the compare and masked types, or the value for
                    // Write. Read takes no fourth word, so one is rejected.
                    if (step.AccessType == SequenceStepAccessType.Compare)
                    {
                        step.StaticMask = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.Write)
                    {
                        step.WriteCompareValue = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.NotEqualsCompare)
                    {
                        step.StaticMask = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr)
                    {
                        step.StaticMask = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.MaskedRW)
                    {
                        step.StaticMask = StripLeadingHexFormat(word);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(String.Format("Too many parameters in .INI file step:{0}", sStep));
                        return false;
                    }
                }
                else if (j == 4)
                {
                    // Fifth word: the compare or masked value. Read and Write take no fifth word.
                    if (step.AccessType == SequenceStepAccessType.Compare)
                    {
                        step.WriteCompareValue = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.NotEqualsCompare)
                    {
                        step.WriteCompareValue = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr)
                    {
                        step.WriteCompareValue = StripLeadingHexFormat(word);
                    }
                    else if (step.AccessType == SequenceStepAccessType.MaskedRW)
                    {
                        step.WriteCompareValue = StripLeadingHexFormat(word);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(String.Format("Too many parameters in .INI file step:{0}", sStep));
                        return false;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(String.Format("Too many parameters in .INI file step:{0}", sStep));
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds the text form of a step, ending in ";" so that steps can be concatenated into one
        /// sequence string. An 8-bit Read at BAR2 offset 40 gives "R8 BAR2 0x40;", and a Compare
        /// gives "C32 BAR0 0x10 0xFF 0x01;". The mask field is written only for the masked and
        /// compare types, and the value field for every type except Read.
        /// </summary>
        private string StepToString(SequenceStep step)
        {
            String line = "";

            #region AccessType
            if (step.AccessType == SequenceStepAccessType.Read)
            {
                line = "R";
            }
            else if (step.AccessType == SequenceStepAccessType.Write)
            {
                line = "W";
            }
            else if (step.AccessType == SequenceStepAccessType.Compare)
            {
                line = "C";
            }
            else if (step.AccessType == SequenceStepAccessType.NotEqualsCompare)
            {
                line = "N";
            }
            else if (step.AccessType == SequenceStepAccessType.MaskedRW)
            {
                line = "M";
            }
            else if (step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr)
            {
                // Same letter as MaskedRW; readers tell the two apart by which sequence the step
                // belongs to.
                line = "M";
            }
            #endregion
            #region DataWidth
            line = line + step.DataWidth.ToString();
            line = line + " ";
            #endregion
            #region AddressSpace
            // BarNum 6 stands for configuration space and is written as CFG.
            if (step.BarNum == 6)
            {
                line = line + "CFG";
            }
            else
            {
                line = line + "BAR" + step.BarNum.ToString();
            }
            line = line + " 0x";
            line = line + step.ByteOffset;
            #endregion
            #region static masks
            if ((step.AccessType == SequenceStepAccessType.MaskedRW) ||
                (step.AccessType == SequenceStepAccessType.Compare) ||
                (step.AccessType == SequenceStepAccessType.NotEqualsCompare) ||
                (step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr))
            {
                // With a dynamic mask, the mask field becomes two words, M@BARn followed by the
                // mask's offset, instead of a literal value.
                if (step.UseStaticMask == true)
                {
                    line = line + " 0x";
                    line = line + step.StaticMask;
                }
                else
                {
                    line = line + " ";
                    line = line + "M@BAR" + step.DynamicMaskBarNum.ToString();
                    line = line + " 0x";
                    line = line + step.DynamicMaskOffset;
                }
            }
            #endregion
            #region value compares
            if ((step.AccessType == SequenceStepAccessType.Write) ||
                (step.AccessType == SequenceStepAccessType.MaskedRW) ||
                (step.AccessType == SequenceStepAccessType.Compare) ||
                (step.AccessType == SequenceStepAccessType.NotEqualsCompare) ||
                (step.AccessType == SequenceStepAccessType.MaskedReadOfGeoAddr))
            {
                line = line + " 0x";
                line = line + step.WriteCompareValue;
            }
            #endregion
            line = line + ";";
            return line;
        }

        /// <summary>
        /// Copies the 32-bit and 64-bit kernel driver files from the current directory to
        /// &lt;prefix&gt;.sys and &lt;prefix&gt;X64.sys in the output folder, replacing files
        /// already there. Returns false after a message at the first failed copy. A failure on the
        /// second copy leaves the first one in place.
        /// </summary>
        private bool CreateKernelDriverSysFile()
        {
            string sDestFile;
            // Location is the executable's full path; its folder part is compared with the output
            // folder below.
            string assemblyFolder = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string folder = System.IO.Path.GetDirectoryName(assemblyFolder);

            sDestFile = tbDirName.Text;
            sDestFile = sDestFile + "\\" + mtbFileNamePrefix.Text + ".sys";
            try
            {
                if (File.Exists(sDestFile))
                {
                    // An existing file is kept when the output folder is exactly the executable's
                    // folder (plain string comparison) and the prefix is agModInst. In that case
                    // the destination name equals the source file name.
                    if ((folder != tbDirName.Text) || (mtbFileNamePrefix.Text != "agModInst"))
                    {
                        File.Delete(sDestFile);
                        File.Copy(m_kernelDriverFile, sDestFile);
                    }
                }
                else
                {
                    File.Copy(m_kernelDriverFile, sDestFile);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} creating {1}", e.Message, sDestFile));
                Repaint();
                return false;
            }

            sDestFile = tbDirName.Text;
            sDestFile = sDestFile + "\\" + mtbFileNamePrefix.Text + "X64.sys";
            try
            {
                if (File.Exists(sDestFile))
                {
                    if ((folder != tbDirName.Text) || (mtbFileNamePrefix.Text != "agModInst"))
                    {
                        File.Delete(sDestFile);
                        File.Copy(m_kernelDriverFileX64, sDestFile);
                    }
                }
                else
                {
                    File.Copy(m_kernelDriverFileX64, sDestFile);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} creating {1}", e.Message, sDestFile));
                Repaint();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same copy pattern for the resources DLL, named &lt;prefix&gt;Resources.dll. Here only
        /// the folder is compared, so in the executable's folder an existing file of that name is
        /// kept whatever the prefix.
        /// </summary>
        private bool CreateKernelDriverResourcesDll()
        {
            string sDestFile;
            string assemblyFolder = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string folder = System.IO.Path.GetDirectoryName(assemblyFolder);


            sDestFile = tbDirName.Text;
            sDestFile = sDestFile + "\\" + mtbFileNamePrefix.Text + "Resources.dll";
            try
            {
                if (File.Exists(sDestFile))
                {
                    if (folder != tbDirName.Text)
                    {
                        File.Delete(sDestFile);
                        File.Copy(m_kernelResourcesDll, sDestFile);
                    }
                }
                else
                {
                    File.Copy(m_kernelResourcesDll, sDestFile);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Exception {0} creating {1}", e.Message, sDestFile));
                Repaint();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the interrupt sequences as HKR lines under the InterruptDetectQuiesce subkey. The
        /// order is NumDetectSequences with the count, then InterruptDetect0, InterruptDetect1 and
        /// so on, then InterruptQuiesce and EmergencyDisarm. With two detect sequences, the first
        /// line is HKR,InterruptDetectQuiesce,NumDetectSequences,0x00010000,2.
        /// </summary>
        private void AddInterruptSequencesToInfFile(StreamWriter sw)
        {
            string line;
            Steps steps;
            SequenceStep step;

            line = "HKR,";
            line += IntSequenceSubkeyString;
            line += "NumDetectSequences,";
            line += RegFlagForString;
            line += m_interruptDetectSequences.Count.ToString();
            sw.WriteLine(line);

            for (int j = 0; j < m_interruptDetectSequences.Count; j++)
            {
                line = "HKR,";
                line += IntSequenceSubkeyString;
                line += "InterruptDetect" + j.ToString() + ",";
                line += RegFlagForString;
                line += "\"";
                steps = (Steps)m_interruptDetectSequences[j];
                // Each sequence becomes one quoted string of concatenated step texts, each ending
                // in ";". An empty sequence yields an empty pair of quotes.
                for (int i = 0; i < steps.ArrayList.Count; i++)
                {
                    step = (SequenceStep)steps.ArrayList[i];
                    line += StepToString(step);
                }
                line += "\"";
                sw.WriteLine(line);
            }
            line = "HKR,";
            line += IntSequenceSubkeyString;
            line += "InterruptQuiesce,";
            line += RegFlagForString;
            line += "\"";
            steps = m_interruptRemoveSteps;
            for (int i = 0; i < steps.ArrayList.Count; i++)
            {
                step = (SequenceStep)steps.ArrayList[i];
                line += StepToString(step);
            }
            line += "\"";
            sw.WriteLine(line);

            line = "HKR,";
            line += IntSequenceSubkeyString;
            line += "EmergencyDisarm,";
            line += RegFlagForString;
            line += "\"";
            steps = m_interruptFailSafeSteps;
            for (int i = 0; i < steps.ArrayList.Count; i++)
            {
                step = (SequenceStep)steps.ArrayList[i];
                line += StepToString(step);
            }
            line += "\"";
            sw.WriteLine(line);
        }

        /// <summary>
        /// Creates the output folder if needed, then the .inf, the .ini, the driver copies and the
        /// resources DLL, in that order, stopping at the first failure. Files already written stay.
        /// Exceptions from CreateInfFile and CreateIniFile are not caught here; they reach the
        /// page-changing handler's catch, which cancels the page change.
        /// </summary>
        private bool CreateFiles()
        {
            if (!Directory.Exists(tbDirName.Text))
            {
                Directory.CreateDirectory(tbDirName.Text);
            }
            if (!CreateInfFile()) return false;
            if (!CreateIniFile()) return false;
            if (!CreateKernelDriverSysFile()) return false;
            if (!CreateKernelDriverResourcesDll()) return false;
            return true;
        }

        /// <summary>
        /// Writes the device-specific registry lines into the .inf at the point CreateInfFile
        /// chooses. Interrupt sequences are written when non-DMA interrupts are selected. A
        /// GeographicalAddress,PXIeSlotDetect line holding the geographical-address steps is
        /// written when the device has geographical address lines.
        /// </summary>
        private void AddKeys(StreamReader sr, StreamWriter sw)
        {
            string line;
            Steps steps; SequenceStep step; int i;

            if (cbNonDmaInterrupts.IsChecked == true)
            {
                AddInterruptSequencesToInfFile(sw);
            }

            if (cbDevHasGeoAddrLines.IsChecked == true)
            {
                line = "HKR,";
                line += "GeographicalAddress,";
                line += "PXIeSlotDetect,";
                line += RegFlagForString;
                line += "\"";
                steps = m_readGeographicAddressSteps;
                for (i = 0; i < steps.ArrayList.Count; i++)
                {
                    step = (SequenceStep)steps.ArrayList[i];
                    line += StepToString(step);
                }
                line += "\"";
                sw.WriteLine(line);
            }
        }

        /// <summary>
        /// Copies the template .inf line by line into &lt;output folder&gt;\&lt;name&gt;.inf. It
        /// replaces the model-name and prefix placeholders, rewrites the hardware ID, vendor, class
        /// name, DriverVer and class GUID lines, and inserts the MSI and device keys after the
        /// security line. A missing template or an unwritable target makes the StreamReader or
        /// StreamWriter constructor throw.
        /// </summary>
        private bool CreateInfFile()
        {

            int offset;
            StreamReader sr = new StreamReader(m_templateInfFile);
            if (sr == null)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Error opening file {0}.", m_templateInfFile));
                Repaint();
                return false;
            }
            StreamWriter sw = new StreamWriter(tbDirName.Text + "\\" + tbNewInfName.Text); // note: append not enabled
            if (sw == null)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Error creating file {0}.", tbNewInfName.Text));
                Repaint();
                return false;
            }
            sw.WriteLine("; This file was created by the Agilent Modular Driver Wizard.");
            sw.WriteLine("; ");

            String line, stringOut;
            // Placeholders the template uses for the model name and the file-name prefix; every
            // occurrence in every line is replaced.
            String mstrModelName = "agModelNameGoesHere";
            String mstrFileNamePrefix = "agFileNamePrefixGoesHere";
            // Template lines to recognise. Most are matched anywhere in a line; DriverVer and the
            // two GUID lines are matched only at the start of a line.
            String VENDevAgInstall = "%AgModInst% = AgInstall,PCI\\VEN_15bc&DEV_1237";
            String VENDorAgilentTechnologies = "Vendor      = \"Agilent Technologies\"";
            String AgClassNameAgilentModular = "AgClassName  = \"Agilent Modular Hardware\"";
            String DriverVer = "DriverVer = ";
            String HKR_SecurityAgSecDesc = "HKR,,Security,,%AgSecDesc%";
            String GuidComment = "ClassGuid = {4F9D39F3-40FD-4915-8A1F-30C8A785A51C}";
            string AgClassGuidAgilentModular = "AgClassGuid  = \"{4F9D39F3-40FD-4915-8A1F-30C8A785A51C}\"";

            line = sr.ReadLine();
            while (line != null)
            {
                // The security line is copied unchanged, followed by the MSI keys (only when the
                // MSI choice is enabled and not its first option) and by AddKeys' lines. The line
                // after it is then read and falls through to the substitutions below, so it is
                // processed like any other line.
                if (line.IndexOf(HKR_SecurityAgSecDesc) >= 0)
                {
                    sw.WriteLine(line);
                    if ((rblMsiInterrupt.IsEnabled == true) && (rblMsiInterrupt.SelectedIndex != 0))
                    {
                        sw.WriteLine("HKR, Interrupt Management,, 0x00000010");
                        sw.WriteLine("HKR, Interrupt Management\\MessageSignaledInterruptProperties,,0x00000010");
                        sw.WriteLine("HKR, Interrupt Management\\MessageSignaledInterruptProperties, MSISupported, 0x00010001, 1");
                    }
                    AddKeys(sr, sw);
                    line = sr.ReadLine();
                    if (line == null)
                        break;
                }
                line = line.Replace(mstrModelName, mtbDeviceModelName.Text);
                line = line.Replace(mstrFileNamePrefix, mtbFileNamePrefix.Text);

                // The hardware ID keeps the template text up to the vendor ID and puts in the
                // entered vendor and device IDs.
                if (line.IndexOf(VENDevAgInstall) >= 0)
                {
                    // offset marks where the template's vendor ID starts, so everything before it,
                    // up to and including VEN_, is kept.
                    offset = line.IndexOf("15bc&DEV_1237");
                    stringOut = line.Substring(0, offset);
                    stringOut += this.mtbVendorID.Text;
                    stringOut += "&DEV_";
                    stringOut += this.mtbDeviceID.Text;
                    // With subsystem info, the subsystem part is the subsystem ID followed by the
                    // subsystem vendor ID, then &REV_ and the revision. Subsystem 0001, subsystem
                    // vendor 1234 and revision 01 give &SUBSYS_00011234&REV_01.
                    if (cbUseSubsystemInfo.IsChecked == true)
                    {
                        stringOut += "&SUBSYS_";
                        stringOut += mtbSubsystemID.Text;
                        stringOut += mtbSubVendorID.Text;
                        stringOut += "&REV_";
                        stringOut += mtbRevisionID.Text;
                    }
                    else
                    {
                        sw.WriteLine(stringOut + "&SUBSYS_00000000&REV_" + mtbRevisionID.Text);
                    }
                }
                else if (line.IndexOf(VENDorAgilentTechnologies) >= 0)
                {
                    // Keeps the text up to the vendor name and replaces the rest with the entered
                    // name plus a closing quote, giving for example Vendor      = "MyVendor".
                    offset = line.IndexOf("Agilent Technologies");
                    stringOut = line.Substring(0, offset);
                    stringOut += this.mtbVendorName.Text;
                    stringOut += "\"";
                }
                else if (line.IndexOf(AgClassNameAgilentModular) >= 0)
                {
                    // The class display name is replaced by a fixed name, keeping the key and the
                    // opening quote.
                    offset = line.IndexOf("Agilent Modular");
                    stringOut = line.Substring(0, offset);
                    stringOut += "Agilent-VISA Modular Devices\"";
                }
                else if (line.IndexOf(DriverVer) == 0) 
                {
                    //DriverVer = 09/06/2005,12.0.0.1
                    FileVersionInfo f = FileVersionInfo.GetVersionInfo(m_kernelDriverFile);
                    // The version is the text after the first ':' in the driver file's
                    // FileVersion. With no ':', IndexOf gives -1, the substring starts at 0 and
                    // the whole version is used.
                    string fileVersion = f.FileVersion;
                    string driverVersion = fileVersion.Substring((fileVersion.IndexOf(':')+1));
                    // Today's month and day are padded to two digits, giving DriverVer =
                    // MM/DD/YYYY,<version>. The template's own date and version are discarded.
                    stringOut = string.Format("DriverVer = {0:d2}/{1:d2}/{2:d2},{3}",
                        DateTime.Today.Month,
                        DateTime.Today.Day,
                        DateTime.Today.Year,
                        driverVersion
                        );
                }
                else if (line.IndexOf(GuidComment) == 0)
                {
                    // A matching class GUID line is rewritten to exactly this text, dropping
                    // anything after it on the template line.
                    stringOut = "ClassGuid = {4F9D39F3-40FD-4915-8A1F-30C8A785A51C}";
                }
                else if (line.IndexOf(AgClassGuidAgilentModular) == 0)
                {
                    // Rewritten with single spaces around the equals sign.
                    stringOut = "AgClassGuid = \"{4F9D39F3-40FD-4915-8A1F-30C8A785A51C}\"";
                }
                else
                {
                    stringOut = line;
                }
                sw.WriteLine(stringOut);
                line = sr.ReadLine();
            }
            sr.Close();
            sw.Close();
            return true;
        }
        /// <summary>
        /// The .ini counterpart of AddInterruptSequencesToInfFile. It writes NumDetectSequences =
        /// n, one InterruptDetectN = "steps" line per sequence, then InterruptQuiesce and
        /// EmergencyDisarm, each as a quoted string of StepToString texts. ValidateIniFile reads
        /// back exactly these keys from the section named by VISARegistration.
        /// </summary>
        private void AddInterruptSequencesToIniFile(StreamWriter sw)
        {
            string line;
            Steps steps;
            SequenceStep step;
            sw.WriteLine(String.Format("NumDetectSequences = {0:D}", m_interruptDetectSequences.Count));
            for (int j = 0; j < m_interruptDetectSequences.Count; j++)
            {
                line = String.Format("InterruptDetect{0:D} = \"", j);
                steps = (Steps)m_interruptDetectSequences[j];
                for (int i = 0; i < steps.ArrayList.Count; i++)
                {
                    step = (SequenceStep)steps.ArrayList[i];
                    line += StepToString(step);
                }
                line += "\"";
                sw.WriteLine(line);
            }

            line = "InterruptQuiesce = \"";
            steps = m_interruptRemoveSteps;
            for (int i = 0; i < steps.ArrayList.Count; i++)
            {
                step = (SequenceStep)steps.ArrayList[i];
                line += StepToString(step);
            }
            line += "\"";
            sw.WriteLine(line);

            line = "EmergencyDisarm = \"";
            steps = m_interruptFailSafeSteps;
            for (int i = 0; i < steps.ArrayList.Count; i++)
            {
                step = (SequenceStep)steps.ArrayList[i];
                line += StepToString(step);
            }
            line += "\"";
            sw.WriteLine(line);
        }

        /// <summary>
        /// Copies every imported line that contains tag anywhere and has an '=' after its first
        /// character. Section boundaries are ignored, so more than one line can be copied for a
        /// tag.
        /// </summary>
        private void WriteImportedIniTagLine(StreamWriter sw, String tag)
        {
            for (int i = 0; i < importedINIFile.Length; i++)
            {
                if ((importedINIFile[i].IndexOf(tag) >= 0) && (importedINIFile[i].IndexOf("=") > 0))
                {
                    sw.WriteLine(importedINIFile[i]);
                }

            }
        }

        /// <summary>
        /// Writes &lt;output folder&gt;\&lt;name&gt;.ini. The [Module] section holds the name, the
        /// vendor, any imported FunctionList and Type lines, the model and manufacturer codes, the
        /// optional subsystem codes, VISARegistration and PXIExpressEnabled. With non-DMA
        /// interrupts a second section, named after the model, holds the interrupt sequences.
        /// Writer exceptions are left to the caller.
        /// </summary>
        private bool CreateIniFile()
        {
            string line;
            Steps steps;
            SequenceStep step;

            StreamWriter sw = new StreamWriter(tbDirName.Text + "\\" + tbNewIniName.Text);
            if (sw == null)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Error creating file {0}.", tbNewIniName.Text));
                Repaint();
                return false;
            }
            sw.WriteLine(";=============================================================================");
            sw.WriteLine(";");
            sw.WriteLine(";  This is a Module Description File generated by the Agilent Modular Driver Wizard.");
            sw.WriteLine(";");
            sw.WriteLine(";=============================================================================");
            sw.WriteLine();
            sw.WriteLine("[Module]");
            sw.Write(String.Format("ModuleName = \"{0}\"", mtbDeviceModelName.Text));
            sw.WriteLine();
            sw.Write(String.Format("ModuleVendor = \"{0}\"", mtbVendorName.Text));
            sw.WriteLine();
            if (importedINIFile != null) WriteImportedIniTagLine(sw, "FunctionList");
            if (importedINIFile != null) WriteImportedIniTagLine(sw, "Type");
            // The ID boxes hold bare hex digits, so 0x is added here; ValidateFunctionList strips
            // it again on import.
            sw.Write(String.Format("ModelCode = 0x{0}", this.mtbDeviceID.Text));
            sw.WriteLine();
            sw.Write(String.Format("ManufCode = 0x{0}", this.mtbVendorID.Text));
            sw.WriteLine();
            if (cbUseSubsystemInfo.IsChecked == true)
            {
                sw.WriteLine(String.Format("SubsystemManufCode = 0x{0}", this.mtbSubVendorID.Text));
                sw.WriteLine(String.Format("SubsystemModelCode = 0x{0}", this.mtbSubsystemID.Text));
            }

            // VISARegistration names the section that holds the sequences, or is Simple when there
            // are none. ValidateIniFile follows this name to find them.
            if (cbNonDmaInterrupts.IsChecked == true)
            {
                sw.WriteLine(String.Format("VISARegistration = {0}", mtbDeviceModelName.Text));
            }
            else
            {
                sw.WriteLine("VISARegistration = Simple");
            }
            if (cbDevHasGeoAddrLines.IsChecked == true)
            {
                sw.WriteLine("PXIExpressEnabled = True");
            }

            if (cbNonDmaInterrupts.IsChecked == true)
            {
                sw.WriteLine("");
                sw.WriteLine(String.Format("[{0}]", mtbDeviceModelName.Text));
                if (cbNonDmaInterrupts.IsChecked == true)
                {
                    if (m_IsForAgilentUsers == true)
                    {
                        if (cbUsesInterruptStatus.IsChecked != true) // if checked, it means we use Agilent status mechanism, so don't write sequence
                        {
                            AddInterruptSequencesToIniFile(sw);
                        }
                    }
                    else
                    {
                        AddInterruptSequencesToIniFile(sw);
                    }
                }
            }
            // PXIeSlotDetect goes into whichever section was written last: the model-named section
            // when non-DMA interrupts are selected, otherwise [Module]. ValidateIniFile searches
            // every section for it, so either placement is read back.
            if (cbDevHasGeoAddrLines.IsChecked == true)
            {
                sw.WriteLine("");
                line = "PXIeSlotDetect = ";
                line += "\"";
                steps = m_readGeographicAddressSteps;
                for (int i = 0; i < steps.ArrayList.Count; i++)
                {
                    step = (SequenceStep)steps.ArrayList[i];
                    line += StepToString(step);
                }
                line += "\"";
                sw.WriteLine(line);
            }
            sw.Close();
            return true;
        }
        /// <summary>
        /// Picks the first optional page that applies, in the order DMA, interrupt detect,
        /// geographical address, and falls back to Model Name and Path. Used after the ID pages and
        /// the ACR page.
        /// </summary>
        private void GetNewPage(ActiproSoftware.Windows.Controls.Wizard.WizardSelectedPageChangeEventArgs e)
        {
            if (cbDmaInterrupts.IsChecked == true)
            {
                e.NewSelectedPage = this.Page_AgilentDma;
            }
            else if (cbNonDmaInterrupts.IsChecked == true)
            {
                e.NewSelectedPage = this.Page_InterruptDetect;
            }
            else if (cbDevHasGeoAddrLines.IsChecked == true)
            {
                e.NewSelectedPage = this.Page_GeographicalAddress;
            }
            else
            {
                e.NewSelectedPage = this.Page_ModelNameAndPath;
            }
        }
        /// <summary>
        /// Central navigation handler, run before every page change in either direction. It refuses
        /// all moves when prerequisites are missing, validates the page being left (on Next for
        /// most pages), and redirects NewSelectedPage past pages that do not apply. It also moves
        /// the shared step grid and refreshes page text. Any exception is shown and cancels the
        /// move.
        /// </summary>
        private void wizard_SelectedPageChanging(object sender, ActiproSoftware.Windows.Controls.Wizard.WizardSelectedPageChangeEventArgs e)
        {
            bool wasHittingNext = true;
            try
            {
                if (FoundPrerequisites == false)
                {
                    e.Cancel = true;
                    return;
                }

                // Determine the direction of the page change.
                if (((e.SelectionFlags & WizardPageSelectionFlags.Next) != 0))
                {
                    // Only the Next bit decides the direction; any other change, such as Back,
                    // counts as backwards and skips the forward validation.
                    wasHittingNext = true;
                }
                else
                {
                    wasHittingNext = false;
                }

                // Leaving Welcome in either direction requires an elevated process, because later
                // steps write under HKLM and install a driver.
                if (e.OldSelectedPage == this.Page_Welcome)
                {
                    if (IsRunAsAdmin() == false)
                    {
                        System.Windows.MessageBox.Show("Must run Wizard as Administrator");
                        e.Cancel = true;
                        return;
                    }
                }
                else if (e.OldSelectedPage == this.Page_SpecifyDevice)
                {
                    // Going forward with m_IsForAgilentUsers set forces the fixed vendor values
                    // and locks both fields before the ID page shows.
                    if ((wasHittingNext == true) && (m_IsForAgilentUsers))
                    {
                        this.mtbVendorID.Text = m_AgilentVendorID;
                        this.mtbVendorID.IsEnabled = false;
                        this.mtbVendorName.Text = m_AgilentVendorName;
                        this.mtbVendorName.IsEnabled = false;
                    }
                }
                else if (e.OldSelectedPage == this.Page_VendorID_DeviceID)
                {
                    // The checks run in order and stop at the first problem, keeping the user on
                    // this page. The placeholder values VendorName and ModelName must have been
                    // changed.
                    if (wasHittingNext == true)
                    {
                        if (mtbVendorID.Text == String.Empty)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a 16-bit Vendor ID (4 hex digits)");
                            Repaint();
                            e.NewSelectedPage = this.Page_VendorID_DeviceID;
                            e.Cancel = true;
                            return;
                        }
                        if (mtbVendorName.Text == m_defaultVendorName)
                        {
                            System.Windows.Forms.MessageBox.Show("You must change the Vendor Name");
                            Repaint();
                            e.NewSelectedPage = this.Page_VendorID_DeviceID;
                            e.Cancel = true;
                            return;
                        }
                        if (mtbDeviceID.Text == String.Empty)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a 16-bit Device ID (4 hex digits)");
                            Repaint();
                            e.NewSelectedPage = this.Page_VendorID_DeviceID;
                            e.Cancel = true;
                            return;
                        }
                        if (mtbDeviceModelName.Text == "ModelName")
                        {
                            System.Windows.Forms.MessageBox.Show("You must change the Model Name");
                            Repaint();
                            e.NewSelectedPage = this.Page_VendorID_DeviceID;
                            e.Cancel = true;
                            return;
                        }
                        if (mtbVendorName.Text.Trim().Length < 1)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter Vendor Name >= 1 characters");
                            Repaint();
                            e.NewSelectedPage = this.Page_VendorID_DeviceID;
                            e.Cancel = true;
                            return;
                        }
                        if (mtbDeviceModelName.Text.Trim().Length < 1)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter Device Model Name >= 1 characters");
                            Repaint();
                            e.NewSelectedPage = this.Page_VendorID_DeviceID;
                            e.Cancel = true;
                            return;
                        }
                        // Only a warning: the move continues after the message.
                        if ((mtbVendorID.Text.ToUpper() == m_AgilentVendorID) ||
                            (mtbVendorName.Text.ToUpper().Contains("AGILENT")))
                        {
                            System.Windows.Forms.MessageBox.Show("If you are an Agilent module developer creating files for an Agilent module, use AgModularDriverWizard.exe.");
                            Repaint();
                        }
                        // Without subsystem info, the Subsystem page is skipped and the wizard
                        // goes straight to the ACR page or the first optional page. With subsystem
                        // info, NewSelectedPage is left unchanged.
                        if (this.cbUseSubsystemInfo.IsChecked != true)
                        {
                            if (this.cbUsesAcrs.IsChecked == true)
                            {
                                e.NewSelectedPage = this.Page_SpecifyAcrLocation;
                            }
                            else
                            {
                                GetNewPage(e);
                            }
                        }
                    }
                }
                else if (e.OldSelectedPage == this.Page_Subsystem_VendorID_Subsystem_ID)
                {
                    if (wasHittingNext == true)
                    {
                        if (this.mtbSubVendorID.Text == String.Empty)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a 16 bit Subsystem Vendor ID value (4 hex digits)");
                            Repaint();
                            e.NewSelectedPage = this.Page_Subsystem_VendorID_Subsystem_ID;
                            e.Cancel = true;
                            return;
                        }
                        if (this.mtbSubsystemID.Text == String.Empty)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a 16 bit Subsystem ID value (4 hex digits)");
                            Repaint();
                            e.NewSelectedPage = this.Page_Subsystem_VendorID_Subsystem_ID;
                            e.Cancel = true;
                            return;
                        }
                        // Also only a warning. The subsystem vendor ID is compared against the
                        // same fixed value as the main vendor ID.
                        if ((this.mtbSubVendorID.Text.ToUpper() == m_AgilentVendorID) ||
                            (this.mtbVendorName.Text.ToUpper().Contains("AGILENT")))
                        {
                            System.Windows.Forms.MessageBox.Show("If you are an Agilent module developer creating files for an Agilent module, use AgModularDriverWizard.exe.");
                            Repaint();
                        }
                        if (cbUsesAcrs.IsChecked == true)
                        {
                            e.NewSelectedPage = this.Page_SpecifyAcrLocation;
                        }
                        else
                        {
                            GetNewPage(e);
                        }
                    }
                }
                else if (e.OldSelectedPage == this.Page_SpecifyAcrLocation)
                {
                    if (wasHittingNext == true)
                    {
                        GetNewPage(e);
                    }
                }
                else if (e.OldSelectedPage == this.Page_AgilentDma)
                {
                    if (wasHittingNext == true)
                    {
                        // The offset is checked for empty text, then trimmed and checked again, so
                        // input made only of whitespace is rejected too.
                        if (String.IsNullOrEmpty(this.mtbDmaInterruptStatusOffset.Text))
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a valid DMA Interupts Status Offset value (>= 1 hex digit)");
                            Repaint();
                            e.NewSelectedPage = e.OldSelectedPage;
                            e.Cancel = true;
                            return;
                        }
                        this.mtbDmaInterruptStatusOffset.Text = this.mtbDmaInterruptStatusOffset.Text.Trim();
                        if (this.mtbDmaInterruptStatusOffset.Text.Length < 1)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a valid DMA Interupts Status Offset value (>= 1 hex digit)");
                            Repaint();
                            e.NewSelectedPage = e.OldSelectedPage;
                            e.Cancel = true;
                            return;
                        }
                        // After the DMA page, the interrupt-status page comes only with non-DMA
                        // interrupts. Otherwise the same fallback as GetNewPage applies, without
                        // the DMA step.
                        if (cbNonDmaInterrupts.IsChecked == true)
                        {
                            e.NewSelectedPage = this.Page_UsesAgilentInterruptStatus;
                        }
                        else if (cbDevHasGeoAddrLines.IsChecked == true)
                        {
                            e.NewSelectedPage = this.Page_GeographicalAddress;
                        }
                        else
                        {
                            e.NewSelectedPage = this.Page_ModelNameAndPath;
                        }
                    }
                }
                else if (e.OldSelectedPage == this.Page_UsesAgilentInterruptStatus)    // "Interrupt Status"
                {
                    if (wasHittingNext == true)
                    {
                        if (this.mtbInterruptStatusOffset.Text.Length < 1)
                        {
                            System.Windows.Forms.MessageBox.Show("You must enter a valid Status Offset value (>= 1 hex digit)");
                            Repaint();
                            e.NewSelectedPage = this.Page_UsesAgilentInterruptStatus;
                            e.Cancel = true;
                            return;
                        }
                        // With the status-register mechanism checked, the step-sequence pages are
                        // skipped; otherwise the detect page follows.
                        if (cbUsesInterruptStatus.IsChecked == true)
                        {
                            if (cbDevHasGeoAddrLines.IsChecked == true)
                            {
                                e.NewSelectedPage = this.Page_GeographicalAddress;
                            }
                            else
                            {
                                e.NewSelectedPage = this.Page_ModelNameAndPath;
                            }
                        }
                        else
                        {
                            e.NewSelectedPage = this.Page_InterruptDetect;
                        }
                    }
                }
                else if (e.OldSelectedPage == this.Page_InterruptDetect)
                {
                    if (wasHittingNext == true)
                    {
                        // Only the sequence currently in m_interruptDetectSteps, the one selected
                        // in the list box, is checked. It must be non-empty and contain a Compare
                        // or NotEqualsCompare step. On success NewSelectedPage is left as the
                        // wizard proposed.
                        if (m_interruptDetectSteps.ArrayList.Count == 0)
                        {
                            System.Windows.Forms.MessageBox.Show("You must specify an interrupt detect sequence, and one step must be either a Compare or a NotEqualsCompare");
                            Repaint();
                            e.Cancel = true;
                            return;
                        }
                        Boolean comparepresent = false;
                        SequenceStep s;
                        for (int j = 0; j < m_interruptDetectSteps.ArrayList.Count; j++)
                        {
                            s = (SequenceStep)m_interruptDetectSteps.ArrayList[j];
                            if ((s.AccessType ==  SequenceStepAccessType.Compare) || (s.AccessType == SequenceStepAccessType.NotEqualsCompare))
                            {
                                comparepresent = true;
                                break;
                            }
                        }
                        if (comparepresent == false)
                        {
                            System.Windows.Forms.MessageBox.Show("At least one step in an interrupt detect sequence must be a Compare or NotEqualsCompare");
                            Repaint();
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                else if (e.OldSelectedPage == this.Page_InterruptFailSafe)
                {
                    if (wasHittingNext == true)
                    {
                        // After the fail-safe page, the geographical page is shown only if the
                        // device has geographical address lines.
                        if (cbDevHasGeoAddrLines.IsChecked == true)
                        {
                            e.NewSelectedPage = this.Page_GeographicalAddress;
                        }
                        else
                        {
                            e.NewSelectedPage = this.Page_ModelNameAndPath;
                        }
                    }
                }
                else if (e.OldSelectedPage == this.Page_ModelNameAndPath)
                {
                    if (wasHittingNext == true)
                    {
                        // Files are created here, on Next from this page. Any failure keeps the
                        // user on the page, so the name or folder can be changed and Next tried
                        // again.
                        if (!ValidateModelNameAndPath())
                        {
                            e.NewSelectedPage = this.Page_ModelNameAndPath;
                            e.Cancel = true;
                            return;
                        }
                        if (!CreateFiles())
                        {
                            e.NewSelectedPage = this.Page_ModelNameAndPath;
                            e.Cancel = true;
                            return;
                        }
                        e.NewSelectedPage = this.Page_FilesCreated;
                    }
                }
                else if (e.OldSelectedPage == this.Page_GeographicalAddress)
                {
                    if (wasHittingNext == true)
                    {
                        // A device with geographical address lines needs at least one step here.
                        if (m_readGeographicAddressSteps.ArrayList.Count == 0)
                        {
                            System.Windows.MessageBox.Show("If device has Geographical Address lines, you must enter a step to read the Geographical Address");
                            e.Cancel = true;
                            return;
                        }
                    }

                }
                else if (e.OldSelectedPage == this.Page_FilesCreated)
                {
                    // Leaving Files Created in either direction waits for a launched DPInst to
                    // exit. HasExited is checked only when the user tries to move.
                    if (m_DPInstStarted == true)
                    {
                        if (pDPInst.HasExited == true)
                        {
                            m_DPInstStarted = false;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("DPInst has not yet finished. You may have to navigate through the Windows Found New Hardware Wizard.");
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                // Grid swap: the old page's grid gives up the shared cells first, then the new
                // page's grid takes them, since a cell can have only one parent. The
                // NewSelectedPage != OldSelectedPage test skips the swap when validation keeps the
                // user on the same page.
                if ((e.OldSelectedPage == this.Page_InterruptDetect) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    DepopulateGrid(gridInterruptDetect);
                }
                else if ((e.OldSelectedPage == this.Page_InterruptRemove) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    DepopulateGrid(gridInterruptRemove);
                }
                else if ((e.OldSelectedPage == this.Page_InterruptFailSafe) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    DepopulateGrid(gridInterruptFailSafe);
                }
                else if ((e.OldSelectedPage == this.Page_GeographicalAddress) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    DepopulateGrid(gridGeographicalAddress);
                }

                // Entering a step page also points m_stepsBeingEdited at that page's list, so the
                // buttons, clicks and scrolling act on it.
                if ((e.NewSelectedPage == this.Page_InterruptDetect) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    PopulateGrid(gridInterruptDetect);
                    m_stepsBeingEdited = m_interruptDetectSteps;
                    UpdateGridTextBlocks(m_interruptDetectSteps);
                }
                else if ((e.NewSelectedPage == this.Page_InterruptRemove) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    PopulateGrid(gridInterruptRemove);
                    m_stepsBeingEdited = m_interruptRemoveSteps;
                    UpdateGridTextBlocks(m_interruptRemoveSteps);
                }
                else if ((e.NewSelectedPage == this.Page_InterruptFailSafe) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    PopulateGrid(gridInterruptFailSafe);
                    m_stepsBeingEdited = m_interruptFailSafeSteps;
                    UpdateGridTextBlocks(m_interruptFailSafeSteps);
                }
                else if ((e.NewSelectedPage == this.Page_GeographicalAddress) && (e.NewSelectedPage != e.OldSelectedPage))
                {
                    PopulateGrid(gridGeographicalAddress);
                    m_stepsBeingEdited = m_readGeographicAddressSteps;
                    UpdateGridTextBlocks(m_readGeographicAddressSteps);
                }
                else if (e.NewSelectedPage == this.Page_ModelNameAndPath)
                {
                    // Shows bare file names derived from the prefix; prefix MyModule gives
                    // MyModule.sys, MyModuleX64.sys, MyModuleResources.dll, MyModule.inf and
                    // MyModule.ini. ValidateModelNameAndPath and the Create methods read the .inf
                    // and .ini names from these boxes.
                    tbNewKernelDriverName.Text = mtbFileNamePrefix.Text + ".sys";
                    tbNewKernelDriverX64Name.Text = mtbFileNamePrefix.Text + "X64.sys";
                    tbNewKernelDriverResources.Text = mtbFileNamePrefix.Text + "Resources.dll";
                    tbNewInfName.Text = mtbFileNamePrefix.Text + ".inf";
                    tbNewIniName.Text = mtbFileNamePrefix.Text + ".ini";
                }
                else if (e.NewSelectedPage == this.Page_FilesCreated)
                {
                    // The Files Created page copies these names and builds the two button captions
                    // from the vendor, model and prefix.
                    tbKernelDriverName.Text = tbNewKernelDriverName.Text + "  <== Agilent generic kernel driver";
                    tbKernelDriverX64Name.Text = tbNewKernelDriverX64Name.Text + "  <== Agilent generic kernel driver ";
                    tbKernelDriverResources.Text = tbNewKernelDriverResources.Text;
                    tbInfName.Text = tbNewInfName.Text;
                    tbIniName.Text = tbNewIniName.Text;
                    tbAddRegistryEntry.Text = String.Format("Click to add a \"Library = AgPXIePMu.dll\" registry value in HKLM\\Software\\PXISA\\Services\\{0}\\{1}", mtbVendorName.Text, mtbDeviceModelName.Text);
                    tbInstallKernelDriver.Text = String.Format("Click to use DPInst to install the kernel driver module. If you need to uninstall, you can run DPInst /u {0}.inf", mtbFileNamePrefix.Text);
                }
                else if (e.NewSelectedPage == this.Page_Last)
                {
                    // A reboot is offered only if the registry entry was added or DPInst was
                    // started.
                    if (m_AddedRegistryKeyOrRanDPInst)
                    {
                        btnRebootNow.Visibility = Visibility.Visible;
                        tbRebootNow.Visibility = Visibility.Visible;
                        Page_Last.Description = "Click on \"Reboot now\" for the changes to take effect.";
                    }
                    else
                    {
                        btnRebootNow.Visibility = Visibility.Hidden;
                        tbRebootNow.Visibility = Visibility.Hidden;
                        Page_Last.Description = "Click on Finish.";
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                // Cancelling after an exception leaves the user on the current page.
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Removes the selected step, clears the selection to -1, and redraws the grid in every
        /// case. Nothing is removed when there is no selection, the list is empty, or the selection
        /// is past the end. IdxMappedToRow1 is not changed, so rows beyond the shortened list show
        /// blank.
        /// </summary>
        private void DeleteStep(Steps steps)
        {
            if (steps.SelectedMapIdx == -1)
            {
                UpdateGridTextBlocks(steps);
                return;
            }

            if (steps.ArrayList.Count == 0)
            {
                UpdateGridTextBlocks(steps);
                return;
            }

            if (steps.SelectedMapIdx > (steps.ArrayList.Count - 1))
            {
                steps.SelectedMapIdx = -1;
                UpdateGridTextBlocks(steps);
                return;
            }

            steps.ArrayList.RemoveAt(steps.SelectedMapIdx);
            steps.SelectedMapIdx = -1;
            UpdateGridTextBlocks(steps);

        }
        /// <summary>
        /// Opens the step window for a new detect step to go before the selection. The window is
        /// shown by setting Visibility rather than by ShowDialog, so this method returns at once.
        /// Disabling the wizard blocks other input while the step is being specified.
        /// </summary>
        private void btnInterruptDetectAddStepBefore_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_interruptDetectSteps;
            m_StepOperation = StepOperation.AddStepBefore;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.InterruptDetect, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }

        /// <summary>
        /// Same as the Before button, but AddStep will insert after the selection and move the
        /// highlight onto the new step.
        /// </summary>
        private void btnInterruptDetectAddStepAfter_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_interruptDetectSteps;
            m_StepOperation = StepOperation.AddStepAfter;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.InterruptDetect, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        /// <summary>
        /// Edits the selected detect step. The existing step object is handed to the step window,
        /// and EditStep makes AddStep only redraw instead of inserting. Does nothing without a
        /// selection or with an empty list.
        /// </summary>
        private void btnInterruptDetectEditStep_Click(object sender, RoutedEventArgs e)
        {
            if (m_interruptDetectSteps.SelectedMapIdx < 0)
            {
                return;
            }
            if (m_interruptDetectSteps.ArrayList.Count == 0)
            {
                return;
            }
            SequenceStep originalStep = (SequenceStep)m_interruptDetectSteps.ArrayList[m_interruptDetectSteps.SelectedMapIdx];
            this.m_stepsBeingEdited = m_interruptDetectSteps;
            m_StepOperation = StepOperation.EditStep;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.InterruptDetect, originalStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        /// <summary>
        /// Acts on the sequence currently selected in the list box.
        /// </summary>
        private void btnInterruptDetectDeleteStep_Click(object sender, RoutedEventArgs e)
        {
            DeleteStep(m_interruptDetectSteps);
        }

        /// <summary>
        /// Adds an empty detect sequence. This is allowed only when the current sequence is
        /// non-empty and ends in a Compare or NotEqualsCompare step. The new list item is labelled
        /// with the item count before the add, so Sequence N matches its index N. Selecting it
        /// raises the SelectionChanged handler, which makes the new Steps the list being edited.
        /// </summary>
        private void btnInterruptDetectAddSequence_Click(object sender, RoutedEventArgs e)
        {
            if (m_interruptDetectSteps.ArrayList.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("Cannot add sequence until existing sequence has either a Compare or a NotEqualsCompare");
                Repaint();
                return;
            }
            SequenceStep ss = (SequenceStep)m_interruptDetectSteps.ArrayList[m_interruptDetectSteps.ArrayList.Count - 1];
            if (ss.AccessType != SequenceStepAccessType.Compare &&
                ss.AccessType != SequenceStepAccessType.NotEqualsCompare)
            {
                System.Windows.Forms.MessageBox.Show("last step in an interrupt detect sequence must be either a Compare or a NotEqualsCompare");
                Repaint();
                return;
            }
            Steps steps = new Steps();
            m_interruptDetectSequences.Add(steps);
            for (int i = 1; i < nRows; i++)
            {
                for (int j = 0; j < nColumns; j++)
                {
                    // Clears the cell text; UpdateGridTextBlocks on the empty list then also
                    // resets the colours.
                    this.tb[i, j].Text = "";
                }
            }
            this.UpdateGridTextBlocks(steps);
            this.lbInterruptDetectSequence.Items.Add(string.Format("Sequence {0:D}", (this.lbInterruptDetectSequence.Items.Count)));
            this.lbInterruptDetectSequence.SelectedIndex = this.lbInterruptDetectSequence.Items.Count - 1;
            this.lbInterruptDetectSequence.ScrollIntoView(this.lbInterruptDetectSequence.Items[this.lbInterruptDetectSequence.SelectedIndex]);
        }
        /// <summary>
        /// Removes the selected detect sequence, keeping Sequence 0 and any sole sequence. Later
        /// items are relabelled so each label still equals its index, so removing Sequence 1 of 0,
        /// 1, 2 leaves 0 and 1. The previous item is then selected, which swaps the grid to that
        /// sequence.
        /// </summary>
        private void btnInterruptDetectRemoveSequence_Click(object sender, RoutedEventArgs e)
        {
            int index = this.lbInterruptDetectSequence.SelectedIndex;
            if (index == 0)
            {
                System.Windows.Forms.MessageBox.Show("Can not remove Sequence 0");
                Repaint();
                return;
            }
            if (this.lbInterruptDetectSequence.Items.Count == 1)
            {
                System.Windows.Forms.MessageBox.Show("Can not remove Sequence 0");
                Repaint();
                return;
            }
            this.m_interruptDetectSequences.RemoveAt(index);
            this.lbInterruptDetectSequence.Items.RemoveAt(index);

            for (int i = index; i < this.lbInterruptDetectSequence.Items.Count; i++)
            {
                // Relabelling starts at the removed index because earlier labels are already
                // correct.
                this.lbInterruptDetectSequence.Items[i] = "Sequence " + i.ToString();
            }
            if (index > 0)
            {
                this.lbInterruptDetectSequence.SelectedIndex = index - 1;
            }
            else
            {
                this.lbInterruptDetectSequence.SelectedIndex = 0;
            }
            this.lbInterruptDetectSequence.ScrollIntoView(this.lbInterruptDetectSequence.Items[this.lbInterruptDetectSequence.SelectedIndex]);
        }
        /// <summary>
        /// Quiesce-page counterpart of the detect-page add button. It targets
        /// m_interruptRemoveSteps and opens the step window in InterruptQuisce mode.
        /// </summary>
        private void btnInterruptRemoveAddStepBefore_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_interruptRemoveSteps;
            m_StepOperation = StepOperation.AddStepBefore;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.InterruptQuisce, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }

        /// <summary>
        /// Inserts after the selection in m_interruptRemoveSteps.
        /// </summary>
        private void btnInterruptRemoveAddStepAfter_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_interruptRemoveSteps;
            m_StepOperation = StepOperation.AddStepAfter;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.InterruptQuisce, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        /// <summary>
        /// Edits the selected quiesce step in place through the step window; nothing happens
        /// without a selection.
        /// </summary>
        private void btnInterruptRemoveEditStep_Click(object sender, RoutedEventArgs e)
        {
            if (m_interruptRemoveSteps.SelectedMapIdx < 0)
            {
                return;
            }
            if (m_interruptRemoveSteps.ArrayList.Count == 0)
            {
                return;
            }
            SequenceStep originalStep = (SequenceStep)m_interruptRemoveSteps.ArrayList[m_interruptRemoveSteps.SelectedMapIdx];
            this.m_stepsBeingEdited = m_interruptRemoveSteps;
            m_StepOperation = StepOperation.EditStep;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.InterruptQuisce, originalStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        private void btnInterruptRemoveDeleteStep_Click(object sender, RoutedEventArgs e)
        {
            DeleteStep(m_interruptRemoveSteps);
        }
        /// <summary>
        /// Fail-safe counterpart of the same add button, working on m_interruptFailSafeSteps with
        /// the FailSafe step type.
        /// </summary>
        private void btnInterruptFailSafeAddStepBefore_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_interruptFailSafeSteps;
            m_StepOperation = StepOperation.AddStepBefore;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.FailSafe, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        /// <summary>
        /// Inserts after the selection in m_interruptFailSafeSteps.
        /// </summary>
        private void btnInterruptFailSafeAddStepAfter_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_interruptFailSafeSteps;
            m_StepOperation = StepOperation.AddStepAfter;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.FailSafe, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        /// <summary>
        /// Edits the selected fail-safe step in place; nothing happens without a selection.
        /// </summary>
        private void btnInterruptFailSafeEditStep_Click(object sender, RoutedEventArgs e)
        {
            if (m_interruptFailSafeSteps.SelectedMapIdx < 0)
            {
                return;
            }
            if (m_interruptFailSafeSteps.ArrayList.Count == 0)
            {
                return;
            }
            SequenceStep originalStep = (SequenceStep)m_interruptFailSafeSteps.ArrayList[m_interruptFailSafeSteps.SelectedMapIdx];
            this.m_stepsBeingEdited = m_interruptFailSafeSteps;
            m_StepOperation = StepOperation.EditStep;
            WindowSpecifyStepWithMask w = new WindowSpecifyStepWithMask(this, StepType.FailSafe, originalStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        private void btnInterruptFailSafeDeleteStep_Click(object sender, RoutedEventArgs e)
        {
            DeleteStep(m_interruptFailSafeSteps);
        }
        /// <summary>
        /// New geographical-address steps start as Read and are specified in
        /// WindowSpecifyGeoAddrStep rather than in the mask window.
        /// </summary>
        private void btnGeoAddrAddStepBefore_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_readGeographicAddressSteps;
            m_StepOperation = StepOperation.AddStepBefore;
            newStep.AccessType = SequenceStepAccessType.Read;
            WindowSpecifyGeoAddrStep w = new WindowSpecifyGeoAddrStep(this, StepType.GeographicalAddress, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        private void btnGeoAddrAddStepAfter_Click(object sender, RoutedEventArgs e)
        {
            SequenceStep newStep = new SequenceStep();
            this.m_stepsBeingEdited = m_readGeographicAddressSteps;
            m_StepOperation = StepOperation.AddStepAfter;
            newStep.AccessType = SequenceStepAccessType.Read;
            WindowSpecifyGeoAddrStep w = new WindowSpecifyGeoAddrStep(this, StepType.GeographicalAddress, newStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        /// <summary>
        /// Edits the selected geographical-address step in place; nothing happens without a
        /// selection.
        /// </summary>
        private void btnGeoAddrEditStep_Click(object sender, RoutedEventArgs e)
        {
            if (m_readGeographicAddressSteps.SelectedMapIdx < 0)
            {
                return;
            }
            if (m_readGeographicAddressSteps.ArrayList.Count == 0)
            {
                return;
            }
            SequenceStep originalStep = (SequenceStep)m_readGeographicAddressSteps.ArrayList[m_readGeographicAddressSteps.SelectedMapIdx];
            this.m_stepsBeingEdited = m_readGeographicAddressSteps;
            m_StepOperation = StepOperation.EditStep;
            WindowSpecifyGeoAddrStep w = new WindowSpecifyGeoAddrStep(this, StepType.GeographicalAddress, originalStep);
            w.Visibility = Visibility.Visible;
            this.IsEnabled = false;
        }
        private void btnGeoAddrDeleteStep_Click(object sender, RoutedEventArgs e)
        {
            DeleteStep(m_readGeographicAddressSteps);
        }
        /// <summary>
        /// Selects the step shown on a clicked display row, at index IdxMappedToRow1 + row - 1.
        /// With row 1 showing step 2, a click on row 3 selects step 4. Clicks on the row already
        /// selected, or on a blank row past the end of the list, change nothing.
        /// </summary>
        private void ProcessMouseDownClickOnGridRow(int row)
        {
            int selectMapIdx;
            Steps steps = m_stepsBeingEdited;
            // Position of the current selection within the visible rows, counted from zero. It is
            // negative or above 6 when the selection is absent or scrolled out of view.
            int idxOnDisplay = steps.SelectedMapIdx - steps.IdxMappedToRow1;
            if (idxOnDisplay != (row - 1))
            {
                selectMapIdx = steps.IdxMappedToRow1 + (row - 1);
                if (selectMapIdx >= steps.ArrayList.Count) // don't highlight an empty grid row.
                {
                    return;
                }
                // Unhighlight current highlighted row
                steps.SelectedMapIdx = selectMapIdx;
                UpdateGridTextBlocks(steps);
            }
        }

        /// <summary>
        /// The row handlers only pass their fixed row number on.
        /// </summary>
        private void Row1_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.ProcessMouseDownClickOnGridRow(1);
        }
        private void Row2_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.ProcessMouseDownClickOnGridRow(2);
        }
        private void Row3_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.ProcessMouseDownClickOnGridRow(3);
        }
        private void Row4_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.ProcessMouseDownClickOnGridRow(4);
        }
        private void Row5_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.ProcessMouseDownClickOnGridRow(5);
        }
        private void Row6_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            ProcessMouseDownClickOnGridRow(6);
        }
        private void Row7_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            ProcessMouseDownClickOnGridRow(7);
        }
        /// <summary>
        /// Scrolls down one step while more than nDisplayRows steps exist and the last step is not
        /// yet on row 7. With 10 steps, IdxMappedToRow1 can rise to 3, showing steps 3 to 9.
        /// </summary>
        private void ShiftLogicalViewDown()
        {
            Steps steps = m_stepsBeingEdited;
            if (steps.ArrayList.Count <= (nDisplayRows))
            {
                return;
            }
            if (steps.ArrayList.Count > (steps.IdxMappedToRow1 + (nDisplayRows)))
            {
                steps.IdxMappedToRow1 = steps.IdxMappedToRow1 + 1;
            }
            this.UpdateGridTextBlocks(steps);
        }
        /// <summary>
        /// Scrolls up one step, stopping at IdxMappedToRow1 = 0. Lists that fit in seven rows do
        /// not scroll.
        /// </summary>
        private void ShiftLogicalViewUp()
        {
            Steps steps = m_stepsBeingEdited;
            if (steps.ArrayList.Count <= (nDisplayRows))
            {
                return;
            }
            if (steps.IdxMappedToRow1 >= 1)
            {
                steps.IdxMappedToRow1 = steps.IdxMappedToRow1 - 1;
            }
            this.UpdateGridTextBlocks(steps);
        }
        /// <summary>
        /// A negative wheel delta means the wheel was turned toward the user, which scrolls the
        /// list down.
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                this.ShiftLogicalViewDown();
            }
            else
            {
                this.ShiftLogicalViewUp();
            }
        }
        /// <summary>
        /// The arrow keys scroll the view only; they do not move the selection.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                this.ShiftLogicalViewDown();
            }
            else if (e.Key == Key.Up)
            {
                this.ShiftLogicalViewUp();
            }
        }
        /// <summary>
        /// Starts the folder browser at the current output folder if it exists, else at Documents.
        /// Choosing a folder replaces the whole output folder text, so a later model-name edit
        /// renames its last segment.
        /// </summary>
        private void btnINFDirBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowser.Description = "Select folder (directory) to place the .INI and .INF files";
            if (Directory.Exists(tbDirName.Text))
            {
                folderBrowser.SelectedPath = tbDirName.Text;
            }
            else
            {
                folderBrowser.SelectedPath = m_UserDocumentsDir;
            }
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tbDirName.Text = folderBrowser.SelectedPath;
                UpdateStorageLocationPaths();
            }
        }
        /// <summary>
        /// Opens an open-file dialog at the output folder so the created files can be browsed.
        /// </summary>
        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileOpener = new System.Windows.Forms.OpenFileDialog();
            fileOpener.InitialDirectory = tbDirName.Text;
            fileOpener.ShowDialog();
        }
        /// <summary>
        /// Enables the status-location group only while the box is checked; wired to both Checked
        /// and Unchecked.
        /// </summary>
        private void cbUsesInterruptStatus_Checked(object sender, RoutedEventArgs e)
        {
            if (cbUsesInterruptStatus.IsChecked == true)
            {
                gbxInterruptStatusLocation.IsEnabled = true;
            }
            else
            {
                gbxInterruptStatusLocation.IsEnabled = false;
            }
        }
        /// <summary>
        /// Keeps the enable-register offset 4 bytes past the status offset, both in hex. Status 1C
        /// (28) gives enable 20 (32). Empty text leaves the enable offset unchanged.
        /// </summary>
        private void mtbInterruptStatusOffset_TextChanged(object sender, RoutedEventArgs e)
        {
            if (this.mtbInterruptStatusOffset.Text != String.Empty)
            {
                int offset = Convert.ToInt32(this.mtbInterruptStatusOffset.Text, 16);
                this.mtbIntEnableOffset.Text = String.Format("{0:x}", offset + 4);
            }
        }

        /// <summary>
        /// DMA counterpart: enable offset = status offset + 4, in hex, so FC gives 100.
        /// </summary>
        private void mtbDmaInterruptStatusOffset_TextChanged(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(this.mtbDmaInterruptStatusOffset.Text))
            {
                return;
            }
            if (this.mtbDmaInterruptStatusOffset.Text.Length >= 1)
            {
                int offset = Convert.ToInt32(this.mtbDmaInterruptStatusOffset.Text, 16);
                this.mtbDmaInterruptEnableOffset.Text = String.Format("{0:x}", offset + 4);
            }
        }
        /// <summary>
        /// Looks for a direct subkey by name, comparing lower-cased names because registry key
        /// names are case-insensitive.
        /// </summary>
        private bool SubKeyExists(RegistryKey regKey, string subKeyName)
        {
            string[] subKeys = regKey.GetSubKeyNames();
            Boolean foundIt = false;
            foreach (string s in subKeys)
            {
                if (s.ToLower() == subKeyName.ToLower())
                {
                    foundIt = true;
                    break;
                }
            }
            return foundIt;
        }
        /// <summary>
        /// Creates HKLM\Software\PXISA\Services\Peripheral Modules\&lt;vendor&gt;\&lt;model&gt; one
        /// level at a time. It then adds the string value Library = AgPXIePMu.dll unless a value
        /// whose name starts with library, in any case, already exists. Each level is opened
        /// writable, checked, closed, and the next level reopened. This needs an elevated process,
        /// which leaving the Welcome page enforces.
        /// </summary>
        private void btnAddRegistryEntry_Click(object sender, RoutedEventArgs e)
        {
            RegistryKey HKEY_LOCAL_MACHINE_SOFTWARE = Registry.LocalMachine.OpenSubKey("Software", true);

            if (!this.SubKeyExists(HKEY_LOCAL_MACHINE_SOFTWARE, "PXISA")) // case insensitive
            {
                HKEY_LOCAL_MACHINE_SOFTWARE.CreateSubKey("PXISA");
            }
            HKEY_LOCAL_MACHINE_SOFTWARE.Close();

            HKEY_LOCAL_MACHINE_SOFTWARE = Registry.LocalMachine.OpenSubKey("Software\\PXISA", true);
            if (!this.SubKeyExists(HKEY_LOCAL_MACHINE_SOFTWARE, "Services")) // case insensitive
            {
                HKEY_LOCAL_MACHINE_SOFTWARE.CreateSubKey("Services");
            }
            HKEY_LOCAL_MACHINE_SOFTWARE.Close();

            HKEY_LOCAL_MACHINE_SOFTWARE = Registry.LocalMachine.OpenSubKey("Software\\PXISA\\Services", true);
            if (!this.SubKeyExists(HKEY_LOCAL_MACHINE_SOFTWARE, "Peripheral Modules")) // case insensitive
            {
                HKEY_LOCAL_MACHINE_SOFTWARE.CreateSubKey("Peripheral Modules");
            }
            HKEY_LOCAL_MACHINE_SOFTWARE.Close();

            HKEY_LOCAL_MACHINE_SOFTWARE = Registry.LocalMachine.OpenSubKey("Software\\PXISA\\Services\\Peripheral Modules", true);
            if (!this.SubKeyExists(HKEY_LOCAL_MACHINE_SOFTWARE, mtbVendorName.Text)) // case insensitive
            {
                HKEY_LOCAL_MACHINE_SOFTWARE.CreateSubKey(mtbVendorName.Text);
            }
            HKEY_LOCAL_MACHINE_SOFTWARE.Close();

            // The vendor and model names are used directly as subkey names, so the path matches
            // what the Files Created caption shows.
            HKEY_LOCAL_MACHINE_SOFTWARE = Registry.LocalMachine.OpenSubKey("Software\\PXISA\\Services\\Peripheral Modules\\" + mtbVendorName.Text, true);
            if (!this.SubKeyExists(HKEY_LOCAL_MACHINE_SOFTWARE, mtbDeviceModelName.Text)) // case insensitive
            {
                HKEY_LOCAL_MACHINE_SOFTWARE.CreateSubKey(mtbDeviceModelName.Text);
            }
            HKEY_LOCAL_MACHINE_SOFTWARE.Close();

            String subKeyPath = "Software\\PXISA\\Services\\Peripheral Modules\\" + mtbVendorName.Text + "\\" + mtbDeviceModelName.Text;
            HKEY_LOCAL_MACHINE_SOFTWARE = Registry.LocalMachine.OpenSubKey(subKeyPath, true);
            String[] valueNames;
            valueNames = HKEY_LOCAL_MACHINE_SOFTWARE.GetValueNames();
            bool foundIt = false;
            // Any value name beginning with library counts, so an existing Library value is left
            // as it is.
            for (int i = 0; i < valueNames.Length; i++)
            {
                if (valueNames[i].ToLower().IndexOf("library") == 0)
                {
                    foundIt = true;
                }
            }
            String displayStr = "Registry string value HKLM\\" + subKeyPath + "\\Library = \"AgPXIePMu.dll\"";
            if (foundIt == true)
            {
                MessageBox.Show(displayStr + " already exists.");
            }
            else
            {
                HKEY_LOCAL_MACHINE_SOFTWARE.SetValue("Library", "AgPXIePMu.dll");
                MessageBox.Show(displayStr + " created.");
            }
            HKEY_LOCAL_MACHINE_SOFTWARE.Close();
            // Set even when the value already existed, so the last page still offers a reboot.
            m_AddedRegistryKeyOrRanDPInst = true;
        }
        /// <summary>
        /// Explains why a hex parameter failed, reporting only the first broken rule: 0x prefix, at
        /// least one digit, at most four digits, digits 0-9, a-f or A-F. For example 0x12345 (seven
        /// characters) gets the 1-4 digits message, and 0x1G gets invalid character G at position
        /// 3.
        /// </summary>
        private void ShowHexStringProblemToUser(string parameter, string s)
        {
            if (s.IndexOf("0x") != 0)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Parameter:{0} must begin with 0x, cannot be {1}", parameter, s));
                Repaint();
                return;
            }
            if (s.Length < 3)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Parameter:{0} must contain at least 1 hex digit, cannot be {1}", parameter, s));
                Repaint();
                return;
            }
            if (s.Length > 6)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Parameter:{0} must contain 1-4 hex digits, cannot be {1}", parameter, s));
                Repaint();
                return;
            }
            for (int i = 2; i < s.Length; i++)
            {
                char ch = s[i];
                if (((ch >= '0') && (ch <= '9')) ||
                    ((ch >= 'a') && (ch <= 'f')) ||
                    ((ch >= 'A') && (ch <= 'F')))
                {
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("Parameter:{0} value:{1} has invalid hex character:{2:c} in position {3:d}", parameter, s, ch, i));
                    Repaint();
                    return;
                }
            }
        }
        /// <summary>
        /// Accepts 0x or 0X followed by one to four hex digits in any case, because the text is
        /// upper-cased before matching. So 0x1f passes, while 0x12345 and 1F fail. On failure the
        /// detailed reason is shown before returning false.
        /// </summary>
        private bool IsValidHexString(string parameter, string s)
        {
            string pattern = @"^0X[A-F0-9]{1,4}$";

            Regex r = new Regex(pattern);
            if (false == r.IsMatch(s.ToUpper()))
            {
                ShowHexStringProblemToUser(parameter, s);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks one function section of an imported .ini and, when updateState is true, copies
        /// its codes into the ID fields. ModelCode must be present and valid hex and ManufCode
        /// present. Type must be empty, Device or InternalBridge, and the two subsystem codes must
        /// appear together. VISARegistration is allowed only for Device and DeviceList only for
        /// InternalBridge. Returns false after a message at the first problem.
        /// </summary>
        private bool ValidateFunctionList(INIParse parse, string section, bool updateState)
        {
            String ModelCodeString, ManufCodeString, sTypeString, SubsystemModelCodeString, SubsystemManufCodeString, VISARegistration, DeviceList;
            bool SimpleDevice = true;

            // A String.Empty result from readVaue is treated as a missing key by every check
            // below.
            ModelCodeString = parse.readVaue(section, "ModelCode");
            if (ModelCodeString == String.Empty)
            {
                System.Windows.Forms.MessageBox.Show("can not find ModelCode under [Module]");
                Repaint();
                return false;
            }
            if (IsValidHexString("ModelCode", ModelCodeString) == false)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("ModelCode:{0} is not a valid hex #", ModelCodeString));
                Repaint();
                return false;
            }
            if (updateState)
            {
                // Substring(2) drops the 0x, so 0x1234 becomes 1234, the bare form that the ID
                // boxes and CreateIniFile use.
                mtbDeviceID.Text = ModelCodeString.Substring(2);
            }
            ManufCodeString = parse.readVaue(section, "ManufCode");
            if (ManufCodeString == String.Empty)
            {
                System.Windows.Forms.MessageBox.Show("can not find ManufCode under [Module]");
                Repaint();
                return false;
            }
            if (updateState)
            {
                mtbVendorID.Text = ManufCodeString.Substring(2);
            }

            sTypeString = parse.readVaue(section, "Type");
            if ((sTypeString == string.Empty) || (sTypeString == "Device"))
            {
                SimpleDevice = true;
            }
            else if (sTypeString == "InternalBridge")
            {
                SimpleDevice = false;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(String.Format("unknown Type:{0}", sTypeString));
                Repaint();
                return false;
            }

            SubsystemModelCodeString = parse.readVaue(section, "SubsystemModelCode");
            if (SubsystemModelCodeString != String.Empty)
            {
                if (IsValidHexString("SubsystemModelCode", SubsystemModelCodeString) == false)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("SubsystemModelCode:{0} is not a valid hex #", SubsystemModelCodeString));
                    Repaint();
                    return false;
                }
                // State can be filled here before the pairing checks below. ValidateIniFile's
                // first call, with updateState false, ensures that a file reaching this point with
                // true has already passed them.
                if (updateState)
                {
                    cbUseSubsystemInfo.IsChecked = true;
                    mtbSubsystemID.Text = SubsystemModelCodeString.Substring(2);
                }
            }

            SubsystemManufCodeString = parse.readVaue(section, "SubsystemManufCode");
            if (SubsystemManufCodeString != String.Empty)
            {
                if (IsValidHexString("SubsystemManufCode", SubsystemManufCodeString) == false)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("SubsystemManufCode:{0} is not a valid hex #", SubsystemManufCodeString));
                    Repaint();
                    return false;
                }
                if (updateState)
                {
                    cbUseSubsystemInfo.IsChecked = true;
                    mtbSubVendorID.Text = SubsystemManufCodeString.Substring(2);
                    cbUseSubsystemInfo.IsChecked = true;
                }
            }
            if ((SubsystemModelCodeString != String.Empty) && (SubsystemManufCodeString == String.Empty))
            {
                System.Windows.Forms.MessageBox.Show("SubsystemModelCode exists but SubsystemManufCode does not.");
                Repaint();
                return false;
            }
            if ((SubsystemModelCodeString == String.Empty) && (SubsystemManufCodeString != String.Empty))
            {
                System.Windows.Forms.MessageBox.Show("SubsystemManufCode exists but SubsystemModelCode does not.");
                Repaint();
                return false;
            }
            VISARegistration = parse.readVaue(section, "VISARegistration");
            if ((VISARegistration != String.Empty) && (SimpleDevice == false))
            {
                System.Windows.Forms.MessageBox.Show("VISARegistration exists but Type is not Device.");
                Repaint();
                return false;
            }
            DeviceList = parse.readVaue(section, "DeviceList");
            if ((DeviceList != String.Empty) && (sTypeString != "InternalBridge"))
            {
                System.Windows.Forms.MessageBox.Show("DeviceList exists but Type is not InternalBridge.");
                Repaint();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Validates an imported module .ini and, with updateState true, loads it into the wizard:
        /// the name, vendor and codes, the detect, quiesce and disarm sequences, and the
        /// geographical-address steps. btnBrowseExistingIni_Click calls it first with false and
        /// then with true, so state changes only after the whole file has passed. importedINIFile
        /// must already hold the file's lines. The parser is disposed on every return path.
        /// </summary>
        private bool ValidateIniFile(String filename, Boolean updateState)
        {
            var parse = new PC.Core.INIParse(filename);
            String ModuleNameString = String.Empty;
            String PXIeSlotDetectString = String.Empty;

            ModuleNameString = parse.readVaue("Module", "ModuleName");
            if (ModuleNameString == String.Empty)
            {
                System.Windows.Forms.MessageBox.Show("can not find ModuleName in Module descriptor");
                Repaint();
                parse.Dispose();
                return false;
            }
            String modelName = ModuleNameString.Trim();
            char[] illegalChars = Path.GetInvalidFileNameChars();

            for (int i = 0; i < illegalChars.Length; i++)
            {
                if (modelName.Contains(illegalChars[i]))
                {
                    System.Windows.Forms.MessageBox.Show(String.Format("ModuleName \"{0}\" has illegal character: {1}", modelName, illegalChars[i]));
                    Repaint();
                    parse.Dispose();
                    return false;
                }
            }
            if (updateState)
            {
                mtbDeviceModelName.Text = ModuleNameString.Trim();
            }
            String ModuleVendorString = parse.readVaue("Module", "ModuleVendor");
            if (ModuleVendorString == String.Empty)
            {
                System.Windows.Forms.MessageBox.Show("can not find ModuleVendor in Module descriptor");
                Repaint();
                parse.Dispose();
                return false;
            }
            if (updateState)
            {
                mtbVendorName.Text = ModuleVendorString.Trim();
            }
            // FunctionList picks the section that holds the codes. None means [Module] itself, any
            // single entry means the section Function0, and a comma-separated list is rejected.
            String sectionFunctionList = parse.readVaue("Module", "FunctionList");
            String sectionName;
            if (sectionFunctionList == string.Empty)
            {
                sectionName = "Module";
            }
            else
            {
                if (sectionFunctionList.IndexOf(',') > 0)
                {
                    System.Windows.MessageBox.Show("Cannot import multi-function .INI files yet");
                    parse.Dispose();
                    return false;
                }
                else
                {
                    sectionName = "Function0";
                }
            }
            if (ValidateFunctionList(parse,sectionName, updateState) == false)
            {
                parse.Dispose();
                return false;
            }
            String VISARegistration = parse.readVaue(sectionName, "VISARegistration");

            // Other VISARegistration values name the section holding the sequences, as
            // CreateIniFile writes it; None and Simple mean there are no sequences.
            if ((VISARegistration != string.Empty) && (VISARegistration != "None") && (VISARegistration != "Simple"))
            {
                String NumDetectSequences = parse.readVaue(VISARegistration, "NumDetectSequences");
                if (NumDetectSequences != string.Empty)
                {
                    ArrayList detectSequences = new ArrayList();
                    int numSequences = Convert.ToInt32(NumDetectSequences);
                    // A count of zero or less skips all detect, quiesce and disarm handling.
                    if (numSequences > 0)
                    {
                        String sequence;
                        for (int j = 0; j < numSequences; j++)
                        {
                            sequence = parse.readVaue(VISARegistration, String.Format("InterruptDetect{0:D}", j));
                            if (sequence == String.Empty)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format("can not find InterruptDetect{0:D}", j));
                                Repaint();
                                parse.Dispose();
                                return false;
                            }
                            // Sequences that mention CFG space are rejected.
                            if (sequence.ToUpper().IndexOf("CFG") > 0)
                            {
                                System.Windows.Forms.MessageBox.Show("CFG space in a sequence is not yet supported");
                                Repaint();
                                parse.Dispose();
                                return false;
                            }
                            detectSequences.Add(sequence);
                        }
                        SequenceStep s; // for checking
                        String line;
                        String[] lines;
                        // The first pass only parses each step to check it. The steps are built
                        // again below only when updateState is true, so a bad step never leaves
                        // partial state.
                        for (int j = 0; j < numSequences; j++)
                        {
                            line = (String)detectSequences[j];
                            // Steps are separated by ';'. Empty pieces, such as the one after the
                            // final ';', are skipped.
                            lines = line.Split(';');
                            for (int i = 0; i < lines.Length; i++)
                            {
                                if (lines[i].Trim() != String.Empty)
                                {
                                    lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                    s = new SequenceStep();
                                    if (StringToStep(lines[i], s, false) == false)
                                    {
                                        parse.Dispose();
                                        return false;
                                    }
                                }
                            }
                        }
                        if (updateState)
                        {
                            cbNonDmaInterrupts.IsChecked = true;
                            // The existing sequences are replaced, and m_interruptDetectSteps is
                            // pointed at the new first sequence.
                            m_interruptDetectSequences.Clear();
                            for (int j = 0; j < numSequences; j++)
                            {
                                Steps steps = new Steps();
                                line = (String)detectSequences[j];
                                lines = line.Split(';');
                                for (int i = 0; i < lines.Length; i++)
                                {
                                    if (lines[i].Trim() != String.Empty)
                                    {
                                        lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                        s = new SequenceStep();
                                        if (StringToStep(lines[i], s, false) == false)
                                        {
                                            parse.Dispose();
                                            return false;
                                        }
                                        steps.ArrayList.Add(s);
                                    }
                                }
                                m_interruptDetectSequences.Add(steps);
                                if (j == 0)
                                {
                                    this.m_interruptDetectSteps = steps;
                                }
                            }
                        }
                        // The quiesce and disarm strings are optional. Each is checked for CFG,
                        // parsed to validate it, then rebuilt into its Steps list when updateState
                        // is true.
                        String InterruptQuiesce = parse.readVaue(VISARegistration, "InterruptQuiesce");
                        if (InterruptQuiesce.Length > 0)
                        {
                            if (InterruptQuiesce.ToUpper().IndexOf("CFG") > 0)
                            {
                                System.Windows.Forms.MessageBox.Show("CFG space in a sequence is not yet supported");
                                Repaint();
                                parse.Dispose();
                                return false;
                            }
                        }
                        if (InterruptQuiesce != string.Empty)
                        {
                            line = InterruptQuiesce;
                            lines = line.Split(';');
                            for (int i = 0; i < lines.Length; i++)
                            {
                                if (lines[i].Trim() != String.Empty)
                                {
                                    lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                    s = new SequenceStep();
                                    if (StringToStep(lines[i], s, false) == false)
                                    {
                                        parse.Dispose();
                                        return false;
                                    }
                                }
                            }
                        }
                        if (updateState && (InterruptQuiesce != string.Empty))
                        {
                            Steps steps = new Steps();
                            line = InterruptQuiesce;
                            lines = line.Split(';');
                            for (int i = 0; i < lines.Length; i++)
                            {
                                if (lines[i].Trim() != String.Empty)
                                {
                                    lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                    s = new SequenceStep();
                                    if (StringToStep(lines[i], s, false) == false)
                                    {
                                        parse.Dispose();
                                        return false;
                                    }
                                    steps.ArrayList.Add(s);
                                }
                            }
                            this.m_interruptRemoveSteps = steps;
                        }
                        String EmergencyDisarm = parse.readVaue(VISARegistration, "EmergencyDisarm");
                        if (EmergencyDisarm.Length > 0)
                        {
                            if (EmergencyDisarm.ToUpper().IndexOf("CFG") > 0)
                            {
                                System.Windows.Forms.MessageBox.Show("CFG space in a sequence is not yet supported");
                                Repaint();
                                parse.Dispose();
                                return false;
                            }
                        }
                        if (EmergencyDisarm != string.Empty)
                        {
                            line = EmergencyDisarm;
                            lines = line.Split(';');
                            for (int i = 0; i < lines.Length; i++)
                            {
                                if (lines[i].Trim() != String.Empty)
                                {
                                    lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                    s = new SequenceStep();
                                    if (StringToStep(lines[i], s, false) == false)
                                    {
                                        parse.Dispose();
                                        return false;
                                    }
                                }
                            }
                        }
                        if (updateState && (EmergencyDisarm != string.Empty))
                        {
                            Steps steps = new Steps();
                            line = EmergencyDisarm;
                            lines = line.Split(';');
                            for (int i = 0; i < lines.Length; i++)
                            {
                                if (lines[i].Trim() != String.Empty)
                                {
                                    lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                    s = new SequenceStep();
                                    if (StringToStep(lines[i], s, false) == false)
                                    {
                                        parse.Dispose();
                                        return false;
                                    }
                                    steps.ArrayList.Add(s);
                                }
                            }
                            this.m_interruptFailSafeSteps = steps;
                        }
                    }
                }
            }
            // Scans the raw lines for section headers and reads PXIeSlotDetect from each section
            // in file order; the first section that has it is used, and the search stops. A header
            // "[MyModule]" yields the section name MyModule.
            for (int j = 0; j < importedINIFile.Length; j++)
            {
                String s = importedINIFile[j];
                if ((s.IndexOf('[') == 0) && (s.IndexOf(']') > 0))
                {
                    String sectionName2 = s.Substring(1, (s.IndexOf(']') - 1));
                    PXIeSlotDetectString = parse.readVaue(sectionName2, "PXIeSlotDetect");
                    if (PXIeSlotDetectString.Length > 0)
                    {
                        if (PXIeSlotDetectString.ToUpper().IndexOf("CFG") > 0)
                        {
                            System.Windows.Forms.MessageBox.Show("CFG space in a sequence is not yet supported");
                            Repaint();
                            parse.Dispose();
                            return false;
                        }
                    }
                    if (PXIeSlotDetectString != string.Empty)
                    {
                        Steps steps = new Steps();
                        String line = PXIeSlotDetectString;
                        String[] lines = line.Split(';');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (lines[i].Trim() != String.Empty)
                            {
                                lines[i] = lines[i].Trim(); // remove leading white space e.g. space after ";"
                                SequenceStep ss = new SequenceStep();
                                // Geographical steps are parsed with the flag set, so M means a
                                // masked geographical-address read.
                                if (StringToStep(lines[i], ss, true) == false)
                                {
                                    parse.Dispose();
                                    return false;
                                }
                                steps.ArrayList.Add(ss);
                            }
                        }
                        if (updateState)
                        {
                            // Loading geographical steps also ticks the address-lines box, so the
                            // page is visited and the new .ini gets PXIeSlotDetect.
                            cbDevHasGeoAddrLines.IsChecked = true;
                            m_readGeographicAddressSteps = steps;
                        }
                        break;
                    }
                }
            }
            parse.Dispose();
            return true;
        }
        /// <summary>
        /// Called after WinForms message boxes throughout this class.
        /// </summary>
        private void Repaint()
        {
            // force a repaint -- ActiproSoftwareWizard thing
            this.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Imports an existing module .ini. Browsing starts in Program Files (x86) when it exists.
        /// The file's lines are read into importedINIFile, validated without changing state, and
        /// only then loaded. A cancelled dialog leaves FileName empty, and the method returns.
        /// </summary>
        private void btnBrowseExistingIni_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileOpener = new System.Windows.Forms.OpenFileDialog();
            if (Directory.Exists("C:\\Program Files (x86)"))
            {
                fileOpener.InitialDirectory = "C:\\Program Files (x86)";
            }
            else
            {
                fileOpener.InitialDirectory = "C:\\Program Files\\";
            }
            fileOpener.Filter = "ini files (*.ini)|*.ini";
            fileOpener.RestoreDirectory = true;
            fileOpener.ShowDialog();

            String filename = fileOpener.FileName;
            if (filename == String.Empty)
            {
                return;
            }
            if (File.Exists(filename) == false)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("File {0} does not exist", filename));
                Repaint();
                return;
            }
            // Must be set before ValidateIniFile, which scans these lines for sections.
            // CreateIniFile later copies FunctionList and Type lines from them too.
            importedINIFile = File.ReadAllLines(filename);

            if (ValidateIniFile(filename, false) == false)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("File {0} is invalid", filename));
                Repaint();
                return;
            }
            ValidateIniFile(filename, true);
        }

        /// <summary>
        /// Keeps the interrupt enable BAR the same as the status BAR.
        /// </summary>
        private void lbxInterruptStatusBar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.lbxInterruptEnableBar.SelectedIndex = this.lbxInterruptStatusBar.SelectedIndex;
        }

        /// <summary>
        /// Keeps the DMA enable BAR the same as the DMA status BAR.
        /// </summary>
        private void cbxDmaInterruptStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cbxDmaInterruptEnableBar.SelectedIndex = this.cbxDmaInterruptStatus.SelectedIndex;
        }

        /// <summary>
        /// Fills the vendor fields from m_IsForAgilentUsers rather than from the box's own state.
        /// When it is set, the fixed values are locked; otherwise the editable placeholders FFFF
        /// and VendorName are used.
        /// </summary>
        private void cbIsAgilent_Checked(object sender, RoutedEventArgs e)
        {
            if (this.m_IsForAgilentUsers)
            {
                this.mtbVendorID.Text = m_AgilentVendorID;
                this.mtbVendorID.IsEnabled = false;
                this.mtbVendorName.Text = m_AgilentVendorName;
                this.mtbVendorName.IsEnabled = false;
            }
            else
            {
                this.mtbVendorID.Text = m_defaultVendorID;
                this.mtbVendorID.IsEnabled = true;
                this.mtbVendorName.Text = m_defaultVendorName;
                this.mtbVendorName.IsEnabled = true;
            }
        }
        /// <summary>
        /// Windows NT 5.1 is Windows XP. The result decides whether DPInst gets the /LM switch.
        /// </summary>
        private bool IsWindowsXP()
        {
            OperatingSystem os = System.Environment.OSVersion;
            if ((os.Platform == PlatformID.Win32NT) &&
                (os.Version.Major == 5) &&
                (os.Version.Minor == 1))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Launches DPInst.exe on the output folder to install the driver package, looking under
        /// the IO libraries install directory first and then System32. It refuses for a 64-bit
        /// process on Windows major version 6 and later. The launch is recorded so that the Files
        /// Created page waits for DPInst to exit and the last page offers a reboot.
        /// </summary>
        private void btnInstallKernelDriver_Click(object sender, RoutedEventArgs e)
        {

            String strPath = IoRegistry.IolsInstallDir + @"pnp\agModInst\DPInst.exe";
            if (File.Exists(strPath) == false)
            {
                strPath = @"C:\Windows\system32\DPInst.exe";
                if (File.Exists(strPath) == false)
                {
                    System.Windows.Forms.MessageBox.Show("can not find DPInst.exe");
                    Repaint();
                    return;
                }
            }
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                // IntPtr.Size is 8 only in a 64-bit process.
                if (System.IntPtr.Size == 8)
                {
                    System.Windows.MessageBox.Show("Wizard can not install the driver. For this Operating System, you must have an Authenticode-signed package.");
                    Repaint();
                    return;
                }
            }
            m_DPInstStarted = true;
            m_AddedRegistryKeyOrRanDPInst = true;
            // The folder is quoted so a path containing spaces reaches DPInst as one argument.
            String strArg = " /PATH \"" + this.tbDirName.Text + "\"";
            if (this.IsWindowsXP())
            {
                strArg += " /LM";
            }
            // Process.Start returns at once. The handle is kept so that leaving the Files Created
            // page can check HasExited.
            this.pDPInst = System.Diagnostics.Process.Start(strPath, strArg);
            return;
        }
        /// <summary>
        /// Delegates to SystemRebooter; the button is visible only when the last page offers a
        /// reboot.
        /// </summary>
        private void btnRebootNow_Click(object sender, RoutedEventArgs e)
        {
            SystemRebooter.RebootNow();
        }
        /// <summary>
        /// Shows and enables the MSI choice only when either interrupt box is checked.
        /// CreateInfFile checks IsEnabled, so turning both boxes off also stops the MSI registry
        /// lines from being written.
        /// </summary>
        private void EnableSpecificationOfMSI()
        {
            if (cbNonDmaInterrupts.IsChecked == true || cbDmaInterrupts.IsChecked == true)
            {
                this.lblMsiInterrupt.Visibility = Visibility.Visible;
                this.rblMsiInterrupt.Visibility = Visibility.Visible;
                this.rblMsiInterrupt.IsEnabled = true;
            }
            else
            {
                this.lblMsiInterrupt.Visibility = Visibility.Hidden;
                this.rblMsiInterrupt.Visibility = Visibility.Hidden;
                this.rblMsiInterrupt.IsEnabled = false;
            }
        }
        /// <summary>
        /// Checked and Unchecked both come here, so the MSI choice follows either state.
        /// </summary>
        private void cbNonDmaInterrupts_Checked(object sender, RoutedEventArgs e)
        {
            EnableSpecificationOfMSI();
        }

        /// <summary>
        /// Same as the non-DMA box, since either kind of interrupt enables the MSI choice.
        /// </summary>
        private void cbDmaInterrupts_Checked(object sender, RoutedEventArgs e)
        {
            EnableSpecificationOfMSI();
        }
    }
}
