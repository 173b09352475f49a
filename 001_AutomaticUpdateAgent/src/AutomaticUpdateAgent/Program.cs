using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace AutomaticUpdateAgent
{
    public class Program
    {
        /// <summary>
        /// AutomaticUpdateAgent.exe run &lt;program folder&gt;, a space in the folder written as
        /// "&lt;SPC&gt;", as Copy.exe restarts it.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "run")
            {
                UpdateManager.Log("Incorect input parameters");
                return -1;
            }
            string programFolder = args[1].Replace("<SPC>", " ");

            UpdateManager updateManager = new UpdateManager(ConfigurationManager.AppSettings["UpdateUrl"],
                                                            ConfigurationManager.AppSettings["AppDataFolderOnly"]);
            MandatoryUpdate mandatoryUpdate = new MandatoryUpdate(updateManager);
            mandatoryUpdate.ShowDialog();
            UpdateManager.Log("Update finished: " + mandatoryUpdate.errCode);

            // Copy.exe puts the downloaded files in place and starts this agent again.
            if (mandatoryUpdate.errCode == ErrorCodes.UPDATES_DOWNLOADED)
            {
                Process.Start(new ProcessStartInfo(Path.Combine(Application.StartupPath, "Copy.exe"),
                    updateManager.AppDataFolder.Replace(" ", "<SPC>") + " " + programFolder.Replace(" ", "<SPC>")));
            }
            // An interrupted worker may outlive Stop() (Mono doesn't abort a thread after Suspend/Resume),
            // so end the process here.
            Environment.Exit(0);
            return 0;
        }
    }
}
