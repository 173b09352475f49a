/*
 * Applies a downloaded update. It reads updateList.xml from a $$TMP$$ folder under the data
 * folder, copies each listed file into the program or data folder, and backs up each file it
 * overwrites into a Rollback folder. Main drives the whole run, and CorrectFileName and
 * IsInsideFolder turn each list entry into checked source and destination paths. The static
 * rollBackSources map ties each backup to its origin, so RollBack can restore it if the user
 * cancels after a failure. Unless removing the temporary folder fails, the run ends by starting
 * AutomaticUpdateAgent.exe when it can be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace Copy
{
    public class Program
    {

        #region Const
        /// <summary>
        /// Marker file in the temporary folder, deleted once every entry has been processed without
        /// a cancel.
        /// </summary>
        private const string SUCCES_UPDATE = "succes.dat";
        private const string ROLLBACK_FOLDER = "Rollback";
        /// <summary>
        /// Placeholder tokens in an entry's path attribute, replaced by CorrectFileName with the
        /// program and data folders.
        /// </summary>
        public const string PROGRAM_FILE = "[%PROGRAM%]";
        public const string APPDATA_FILE = "[%APPDATA%]";
        /// <summary>
        /// Read from the temporary folder and, after a successful run, copied into the data folder.
        /// </summary>
        public const string FUpdateFile = "updateList.xml";
        #endregion

        #region Private vars
        /// <summary>
        /// Set once in Main from the command line; every path below is built from these two values.
        /// </summary>
        public static string AppDataFolder = "";
        public static string AppProgramFolder = "";

        /// <summary>
        /// Shared by all list entries, so a whole run gets at most five silent retries; after that,
        /// every failure asks the user.
        /// </summary>
        private static int errorOccuredCount = 0;
        // Where each backup in the rollback folder was copied from, by the backup's file name.
        private static Dictionary<string, string> rollBackSources = new Dictionary<string, string>();
        #endregion

        /// <summary>
        /// Записывает сообшение в лог
        /// </summary>
        /// <param name="text">Сообщение</param>
        public static void Log(string text)
        {
            // Each entry begins with a line break, so every message starts on a new line after the
            // previous one.
            string messageForLogger = "\r\n" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + "   " + text;
            try
            {
                // Any failure to write the log is swallowed, so logging can never abort the
                // update.
                System.IO.File.AppendAllText(Application.StartupPath + "\\updater.log", messageForLogger);
            }
            catch { }
        }

        private static string TmpFolder
        {
            get
            {
                // Staging area holding the downloaded files and the list; the relativeDir values
                // from the list are appended directly to this path.
                return AppDataFolder + "\\$$TMP$$";
            }
        }

        /// <summary>
        /// Compares full paths, so ".." segments are resolved first. The trailing separator stops
        /// "C:\App" from matching "C:\AppData\x.dll", while "C:\App\x.dll" matches. Case is
        /// ignored, and an empty folder contains nothing.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            if (string.IsNullOrEmpty(folder)) return false;
            string fullPath = Path.GetFullPath(path);
            string baseDir = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Expands placeholders: "[%PROGRAM%]\bin\a.dll" with program folder "C:\App" becomes
        /// "C:\App\bin\a.dll". Text without a token is returned unchanged.
        /// </summary>
        private static string CorrectFileName(string fileName)
        {
            if (fileName.IndexOf(PROGRAM_FILE) >= 0) fileName = fileName.Replace(PROGRAM_FILE, AppProgramFolder);
            if (fileName.IndexOf(APPDATA_FILE) >= 0) fileName = fileName.Replace(APPDATA_FILE, AppDataFolder);
            return fileName;
        }

        /// <summary>
        /// Expects the data folder and then the program folder. Returns -1 on bad arguments, an
        /// unreadable list, or a failure to remove the temporary folder. Otherwise it returns 0,
        /// including after a cancelled copy.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Log("Incorect input parameters");
                return -1;
            }

            // "<SPC>" stands in for spaces in the arguments; the agent is launched below with the
            // same encoding.
            AppDataFolder = args[0].Replace("<SPC>", " ");
            AppProgramFolder = args[1].Replace("<SPC>", " ");

            XmlDocument updateListFile = new XmlDocument();
            try
            {
                updateListFile.Load(TmpFolder + "\\" + FUpdateFile);
            }
            catch (Exception exeption)
            {
                Log("Invalid updateList.xml");
                return -1;
            }

            string dest = "";
            string src = "";
            string rollBackDir = "";

            // Backups go under the data folder, or under the program folder when the data folder
            // argument is empty.
            if (!string.IsNullOrEmpty(AppDataFolder)) rollBackDir = AppDataFolder + "\\" + ROLLBACK_FOLDER;
            else rollBackDir = AppProgramFolder + "\\" + ROLLBACK_FOLDER;

            Log("Create Rollback Folder: " + rollBackDir);

            // Clearing leftovers from an earlier run keeps RollBack to this run's backups; a
            // failure here is only logged, and creation is still tried.
            if (Directory.Exists(rollBackDir))
            {
                try
                {
                    Directory.Delete(rollBackDir, true);
                }
                catch (Exception e)
                {
                    Log("Fail to create Rollback Folder. Error message: " + e.Message);
                }
            }

            {
                try
                {
                    Directory.CreateDirectory(rollBackDir);
                }
                catch (Exception e)
                {
                    Log("Fail to create Rollback Directory. Error message: " + e.Message);
                }
            }

            bool copySuccess = true;

            XmlNode updateListXMLNode = updateListFile.GetElementsByTagName("updateList")[0];
            for (int i = 0; i < updateListXMLNode.ChildNodes.Count; i++)
                {
                    // Retry loop for the current entry: each break moves on to the next entry
                    // (after a skip, a success or an abort), and each continue runs the same entry
                    // again.
                    while (true)
                    {
                    try
                    {
                      
                        XmlNode updateNode = updateListXMLNode.ChildNodes[i];
                        // A missing path or name attribute throws here and goes through the same
                        // retry handling as a failed copy.
                        dest = CorrectFileName(updateNode.Attributes["path"].Value + "\\" + updateNode.Attributes["name"].Value);

                        // Entries that resolve outside both target folders are skipped, not
                        // treated as errors.
                        if (!IsInsideFolder(dest, AppProgramFolder) && !IsInsideFolder(dest, AppDataFolder))
                        {
                            Log("Destination " + dest + " is outside the program and data folders. Skiped...");
                            break;
                        }

                        string destDir = Path.GetDirectoryName(dest);
                        if (!Directory.Exists(destDir))
                            Directory.CreateDirectory(destDir);

                        // No separator is added before relativeDir. "/bin" gives
                        // "...\$$TMP$$\bin\a.dll", while "bin" gives "...\$$TMP$$bin\a.dll", which
                        // the check below rejects. The file name comes from dest, so source and
                        // destination share it.
                        src = TmpFolder + updateNode.Attributes["relativeDir"].Value.Replace("/", "\\") + "\\" + Path.GetFileName(dest);

                        if (!IsInsideFolder(src, TmpFolder))
                        {
                            Log("Source " + src + " is outside the temporary folder. Skiped...");
                            break;
                        }

                        // The agent and Copy.exe are never replaced here; the name is compared
                        // exactly, with case.
                        if (updateNode.Attributes["name"].Value == "AutomaticUpdateAgent.exe")
                        {
                            if (File.Exists(src)) Log("Try to copy  'AutomaticUpdateAgent.exe'. Skiped...");
                            break;
                        }

                        if (updateNode.Attributes["name"].Value == "Copy.exe")
                        {
                            if (File.Exists(src)) Log("Try to copy  'Copy.exe'. Skiped...");
                            break;
                        }

                        // Entries whose staged file is absent are passed over without a log entry.
                        if (File.Exists(src))
                        {
                            XmlAttribute unreplaceble = updateNode.Attributes.GetNamedItem("unreplaceble") as XmlAttribute;
                            // Only a trimmed, case-insensitive "true" marks an entry; a missing
                            // attribute or any other value allows overwriting.
                            bool isUnreplaceable = unreplaceble == null ? false : unreplaceble.Value.Trim().ToLower() == "true";
                            // An existing file flagged unreplaceble is left as it is; a missing
                            // file is always created.
                            if (!File.Exists(dest) || !isUnreplaceable)
                            {
                                try
                                {
                                    // This copy does not overwrite, so it throws when dest does
                                    // not exist yet or a backup with that name is already present.
                                    // The catch logs it, and the update copy still goes ahead.
                                    File.Copy(dest, rollBackDir + "\\" + Path.GetFileName(dest));
                                    // The backup's attributes are reset to Normal, so a read-only
                                    // original can later be restored over and deleted with the
                                    // folder.
                                    File.SetAttributes(rollBackDir + "\\" + Path.GetFileName(dest), FileAttributes.Normal);
                                    // Recorded only after the backup succeeds, so RollBack
                                    // restores only files that were actually backed up.
                                    rollBackSources[Path.GetFileName(dest)] = dest;
                                }
                                catch (Exception e)
                                {
                                    Log("Fail to copy " + dest + " to Rollback folder. Error message: " + e.Message);
                                }

                                File.Copy(src, dest, true);
                            }
                           
                        }
                    }
                    catch (Exception e)
                    {
                        
                        // Any exception for this entry ends up here, whether from the paths, the
                        // folder creation or the copy.
                        Log("Error occured during copying file: " + dest + " Error message: " + e.Message);
                        // The first five failures of the run are retried after half a second.
                        if (errorOccuredCount < 5)
                        {
                            Log("Trying again...");
                            errorOccuredCount++;
                            Thread.Sleep(500);
                            continue;
                        }

                        // Retry repeats the same entry. Cancel restores the backups, marks the run
                        // failed and stops the whole list.
                        if (MessageBox.Show("Error occured during copying file:\n" + dest + "\nError message:\n" + e.Message, "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                        {
                            continue;
                        }
                        else
                        {
                            Log("Copying update's files aborted. Fail to copy " + dest + ". Error message: " + e.Message);
                            RollBack(rollBackDir);
                            copySuccess = false;
                            break;
                        }
                    }
                    break;
                    }

                    // Leaves the entry loop once an abort has been chosen.
                    if (!copySuccess) break;
                }

            try
            {
                // The applied list is kept in the data folder only after a full success.
                if (copySuccess)  File.Copy(TmpFolder + "\\" + FUpdateFile, AppDataFolder + "\\" + FUpdateFile, true);
            }
            catch (Exception e)
            {
                Log("Fail to copy UpdateList.xml. Error message: " + e.Message);
            }

            try
            {
                // After a cancel, RollBack has already removed this folder.
                if (copySuccess) Directory.Delete(rollBackDir, true);
            }
            catch (Exception e)
            {
                Log("Fail to delete Rollback Folder 2. Error message: " + e.Message);
            };

            // Staged data is removed only after a full success, so a cancelled run leaves the
            // temporary folder in place. If it cannot be removed, Main returns -1 and the agent is
            // not started.
            if (copySuccess)
            {
                try
                {
                    File.Delete(TmpFolder + "\\" + SUCCES_UPDATE );
                }
                catch { Log("Can't delete " + SUCCES_UPDATE );  };

                try
                {
                    Directory.Delete(TmpFolder, true);
                }
                catch (Exception e)
                {
                    return -1;
                }
            }

            string  launchUtilityFull = null;
            // The agent is looked up in the program folder first, then next to this program.
            if (File.Exists(AppProgramFolder + "\\" + "AutomaticUpdateAgent.exe" ))
                launchUtilityFull = AppProgramFolder + "\\" + "AutomaticUpdateAgent.exe" ;
            else
                if (File.Exists(Application.StartupPath + "\\" + "AutomaticUpdateAgent.exe" ))
                    launchUtilityFull = Application.StartupPath + "\\" + "AutomaticUpdateAgent.exe" ;

            if (launchUtilityFull != null)
            {
                Log("Run " + "AutomaticUpdateAgent.exe" + " " + launchUtilityFull);

                // Starts the agent with "run" and the program folder, encoding spaces as "<SPC>"
                // to match the decoding at the start.
                ProcessStartInfo psi = new ProcessStartInfo(Path.GetFullPath(launchUtilityFull), "run " + AppProgramFolder.Replace(" ", "<SPC>"));
                Process prs = new Process();
                prs.StartInfo = psi;
                prs.Start();

            }
            else
            {
                Log("Can not find " + "AutomaticUpdateAgent.exe" );
            }
            return 0;
        }


        /// <summary>
        /// Called only after the user cancels. It works only from backups listed in
        /// rollBackSources.
        /// </summary>
        static void RollBack(string rollBackFolder)
        {
            if (!Directory.Exists(rollBackFolder)) return;

            string[] rollBackFiles = Directory.GetFiles(rollBackFolder);
            foreach (string rFile in rollBackFiles)
            {
                // Each backup goes back to the file it was copied from, and only where that file
                // still exists.
                string dest;
                // Files in the folder that are not in the map are ignored.
                if (!rollBackSources.TryGetValue(Path.GetFileName(rFile), out dest)) continue;
                try
                {
                    // Files the update newly created are therefore left in place.
                    if (File.Exists(dest)) File.Copy(rFile, dest, true);
                }
                catch (Exception e)
                {
                    Log("Fail to recover " + dest + " from Rollback Folder. Error message: " + e.Message);
                }
            }

            try
            {
                // The folder is removed even if some restores failed.
                Directory.Delete(rollBackFolder, true);
            }
            catch (Exception e)
            {
                Log("Fail to delete Rollback Folder. Error message: " + e.Message);
            };


        }
    }
}
