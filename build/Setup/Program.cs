// Example host of the setup wizard, doing the installer's part and no more: shows the wizard for
// config.db in the current folder (created, or kept and upgraded), and exits with the wizard's
// result code (0 done, 1 cancelled, 2 failed). The manager named as the first argument, if any,
// is the one the wizard presets with the admin connection.
using System;
using System.IO;
using System.Windows.Forms;
using CompleteFtp.Setup;
using log4net.Config;

namespace Setup
{
  static class Program
  {
    [STAThread]
    static int Main()
    {
      XmlConfigurator.Configure();
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      var wizard = new SetupWizardForm();
      wizard.SetDatabasePath(Path.GetFullPath("config.db"));
      Application.Run(wizard);
      return wizard.GetResultCode();
    }
  }
}
