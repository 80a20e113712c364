/*
 * Opens a topic of the wizard's compiled help file with hh.exe, taking the file from the install
 * directory given by IoRegistry.IolsInstallDir. A missing file, or an exception while starting
 * hh.exe, is reported in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Windows;
using Agilent.TMFramework.Connectivity;
using System.Windows.Forms;

namespace ModularDriverWizard
{
    class WizardHelp {

        #region Methods

        private string m_helpPath;

        //For displaying Help upon command
        public void ShowHelp(Control control, string topic) {

            // Read again on every call, so the field holds only the last path used.
            m_helpPath = IoRegistry.IolsInstallDir;
            //Hard-coded help file names
            string localHelpFile = "ModularDriverWizard.chm";       //Driver Wizard help

            string helpFile = System.IO.Path.Combine(m_helpPath, localHelpFile);
            // The full MSITStore form appears only in the exception message; hh.exe gets the
            // shorter "file::/topic" form.
            string help = "mk:@MSITStore:" + helpFile + "::/" + topic;

            try {
                if (!System.IO.File.Exists(helpFile)) {
                    System.Windows.MessageBox.Show("Help file: " + helpFile + " cannot be found.");
                    return;
                } else {
                    System.Diagnostics.Process.Start("hh.exe", helpFile + "::/" + topic);
                }
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(String.Format("Exception trying to ShowHelp({0} : {1}.", help, ex.Message));
            }
        }  //ShowHelp

        #endregion
    } //class WizardHelp
} //namespace ModularDriverWizard
