/*
 * Fetches an update from a server folder into $$TMP$$ under the user's roaming application data,
 * and leaves installing it to Copy.exe. UpdateNew runs the stages in order. It makes the folder
 * and downloads the update list into it. It compares the list's entries with the list Copy.exe
 * left in the data folder after the last full update, and keeps the new or changed entries that
 * the group settings allow. It downloads each of them and finally writes succes.dat. Every stage
 * is reported through the Progress event, and every outcome is returned as an ErrorCodes value
 * instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace AutomaticUpdateAgent
{
    /// <summary>
    /// Progress callbacks get the manager, the stage and an argument array whose slots depend on
    /// the stage; UpdateNew fills them as the Stages members describe.
    /// </summary>
    public delegate void UpdProgressDelegate(UpdateManager sender, Stages stage, params object[] args);
    /// <summary>
    /// Assigned to FileDownloader.OnProgress; UpdateNew treats each size as an increment and sums
    /// them per file.
    /// </summary>
    public delegate void ProgressDelegate(long size);

    /// <summary>
    /// Стадии обновления, в порядке их наступления
    /// </summary>
    public enum Stages
    {
        STAGE_FOLDER_PREPARATION,
        STAGE_DOWNLOAD_UPDATELIST,
        STAGE_MAKING_DOWNLOADLIST,
        /// <summary>
        /// Raised once before the first file, with args[0] null and args[1] the summed sizes of all
        /// files to fetch.
        /// </summary>
        STAGE_DOWNLOADING_FILES,
        /// <summary>
        /// Raised for each progress report while one file downloads: args[0] is its name and
        /// args[2] the bytes counted for that file so far.
        /// </summary>
        STAGE_DOWNLOADING,
        /// <summary>
        /// Raised once per finished file, with its name in args[0] and its byte count in args[3].
        /// </summary>
        STAGE_DOWNLOADED
    }

    public enum ErrorCodes
    {
        UPDATES_DOWNLOADED,
        NO_UPDATES,
        ERR_SERVER_UNAVAILABLE,
        ERR_UPDATE_FAILED,
        /// <summary>
        /// UpdateNew never returns this value.
        /// </summary>
        ERR_INSTALLATION_INTERRUPTED
    }

    /// <summary>
    /// Downloads the update list and the changed files into the data folder's $$TMP$$, where
    /// Copy.exe takes them from.
    /// </summary>
    public class UpdateManager
    {
        /// <summary>
        /// Written empty into $$TMP$$ only after every selected file has been downloaded.
        /// </summary>
        private const string SUCCES_UPDATE = "succes.dat";

        public event UpdProgressDelegate Progress;

        public string UpdateUrl;                //адрес папки обновления на сервере, с "/" в конце
        public string AppDataFolderOnly;        //имя папки данных
        public string AppDataFolder;            //полный путь к папке данных

        public UpdateManager(string updateUrl, string appDataFolderOnly)
        {
            UpdateUrl = updateUrl;
            AppDataFolderOnly = appDataFolderOnly;
            // TmpFolder is recomputed from this public field on every read, so reassigning
            // AppDataFolder after construction moves the temporary folder too.
            AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appDataFolderOnly);
        }

        private string TmpFolder
        {
            get
            {
                return AppDataFolder + "\\$$TMP$$";
            }
        }

        /// <summary>
        /// Записывает сообшение в лог (тот же updater.log, что и у Copy.exe)
        /// </summary>
        public static void Log(string text)
        {
            Copy.Program.Log(text);
        }

        private void OnProgress(Stages stage, params object[] args)
        {
            // With no subscribers Progress is null, so reporting stays optional.
            if (Progress != null)
                Progress(this, stage, args);
        }

        /// <summary>
        /// Runs on the dialog's worker thread. showErrors says whether download errors are shown
        /// to the user.
        /// </summary>
        public ErrorCodes UpdateNew(bool showErrors)
        {
            FileDownloader downloader = new FileDownloader();
            // HideErrors is the inverse of showErrors: true hides the download errors from the
            // user.
            downloader.HideErrors = !showErrors;
            try
            {
                OnProgress(Stages.STAGE_FOLDER_PREPARATION);
                // CreateDirectory does nothing for an existing folder, so files left by an earlier
                // run stay until overwritten or until ClearUpdatesFolder runs.
                Directory.CreateDirectory(TmpFolder);

                OnProgress(Stages.STAGE_DOWNLOAD_UPDATELIST);
                string updateListFile = TmpFolder + "\\" + Copy.Program.FUpdateFile;
                // This is the only path that returns ERR_SERVER_UNAVAILABLE. The last argument is
                // true here and false for the file downloads below.
                if (!downloader.DownLoad(UpdateUrl, Copy.Program.FUpdateFile, updateListFile, true))
                {
                    Log("Can not download " + UpdateUrl + Copy.Program.FUpdateFile);
                    return ErrorCodes.ERR_SERVER_UNAVAILABLE;
                }

                OnProgress(Stages.STAGE_MAKING_DOWNLOADLIST);
                XmlDocument updateList = new XmlDocument();
                // From here on any parse or IO exception, including a list with no updateList
                // element, reaches the catch and yields ERR_UPDATE_FAILED.
                updateList.Load(updateListFile);

                // Записи, уже установленные Copy.exe после прошлого полного обновления
                List<string> installed = new List<string>();
                // With no installed list, as before the first full update, installed stays empty
                // and every allowed entry is downloaded.
                string installedListFile = AppDataFolder + "\\" + Copy.Program.FUpdateFile;
                if (File.Exists(installedListFile))
                {
                    XmlDocument installedList = new XmlDocument();
                    installedList.Load(installedListFile);
                    // Only the first updateList element counts, and all of its child nodes, text
                    // nodes included, add a key.
                    foreach (XmlNode node in installedList.GetElementsByTagName("updateList")[0].ChildNodes)
                        installed.Add(EntryKey(node));
                }

                GroupsProvider groupsProvider = new GroupsProvider(updateList);
                // The saved group choices in the data folder decide which group files are wanted.
                List<string> selectedGroups = GroupsProvider.LoadSelectedGroups(AppDataFolder);
                List<XmlNode> downloadList = new List<XmlNode>();
                long totalSize = 0;
                foreach (XmlNode node in updateList.GetElementsByTagName("updateList")[0].ChildNodes)
                {
                    // Whitespace, comments and other non-element children are skipped. An entry is
                    // skipped only when an installed entry has exactly the same key, so a changed
                    // attribute, for example size 3 becoming 11, makes it count as new.
                    if (!(node is XmlElement) || installed.Contains(EntryKey(node)))
                        continue;
                    if (!groupsProvider.IsNeedIncludeFileUpdate(node.Attributes["name"].Value, selectedGroups))
                        continue;
                    long size;
                    // A missing or unparsable size adds 0 to the total but the file is still
                    // downloaded. For example, sizes 7 and 11 give a total of 18.
                    if (node.Attributes["size"] != null && long.TryParse(node.Attributes["size"].Value, out size))
                        totalSize += size;
                    downloadList.Add(node);
                }
                // With nothing new or nothing allowed, the downloaded list stays in $$TMP$$ but
                // succes.dat is not written.
                if (downloadList.Count == 0)
                {
                    Log("No updates");
                    return ErrorCodes.NO_UPDATES;
                }

                OnProgress(Stages.STAGE_DOWNLOADING_FILES, null, totalSize);
                foreach (XmlNode node in downloadList)
                {
                    string name = node.Attributes["name"].Value;
                    string relativeDir = node.Attributes["relativeDir"].Value;
                    // Declared inside the loop, so each file's callback captures its own counter,
                    // starting at 0.
                    long fileProgress = 0;
                    // Reassigned for each file, so the downloader's reports always go to the
                    // current file's counter and name.
                    downloader.OnProgress = delegate(long size) { fileProgress += size; OnProgress(Stages.STAGE_DOWNLOADING, name, null, fileProgress); };
                    // Copy.exe reads the file from $$TMP$$ + relativeDir + "\" + name
                    if (!downloader.DownLoad(UpdateUrl.TrimEnd('/') + relativeDir.Replace("\\", "/") + "/", name,
                                             TmpFolder + relativeDir.Replace("/", "\\") + "\\" + name, false))
                    {
                        Log("Fail to download " + relativeDir + "/" + name);
                        // Stopping at the first failure leaves the earlier files in $$TMP$$
                        // without succes.dat; ClearUpdatesFolder removes them.
                        return ErrorCodes.ERR_UPDATE_FAILED;
                    }
                    OnProgress(Stages.STAGE_DOWNLOADED, name, null, null, fileProgress);
                }

                // Written last, so its presence means every selected file reached $$TMP$$.
                File.WriteAllText(TmpFolder + "\\" + SUCCES_UPDATE, "");
                return ErrorCodes.UPDATES_DOWNLOADED;
            }
            catch (Exception e)
            {
                Log("Update failed. Error message: " + e.Message);
                // Only the message is logged, and any exception ends as ERR_UPDATE_FAILED.
                return ErrorCodes.ERR_UPDATE_FAILED;
            }
        }

        /// <summary>
        /// An entry is installed when the installed list holds one with the same attributes.
        /// </summary>
        private static string EntryKey(XmlNode node)
        {
            // The key is the element name followed by each attribute as name="value" in document
            // order. For example, a file element with name="a.dll" size="4" gives: file
            // name="a.dll" size="4". The key therefore depends on attribute order, and a node
            // without attributes, such as a text node, gives just its name, "#text".
            string key = node.Name;
            if (node.Attributes != null)
                foreach (XmlAttribute attribute in node.Attributes)
                    key += " " + attribute.Name + "=\"" + attribute.Value + "\"";
            return key;
        }

        /// <summary>
        /// Удаляет недокачанные файлы обновления
        /// </summary>
        public void ClearUpdatesFolder()
        {
            // Failures such as a locked file are only logged, so callers never see an exception,
            // and part of the folder may remain.
            try
            {
                if (Directory.Exists(TmpFolder))
                    Directory.Delete(TmpFolder, true);
            }
            catch (Exception e)
            {
                Log("Fail to delete " + TmpFolder + ". Error message: " + e.Message);
            }
        }
    }
}
