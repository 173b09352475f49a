/*
 * Drives UpdateManager through the MandatoryUpdate dialog against a FolderServer, then checks
 * which files land in $$TMP$$ and which result code comes back. The dialog runs on its own STA
 * thread, and the Forms collection keeps it from overlapping the other tests that open forms.
 */
using System.IO;
using System.Linq;
using System.Threading;
using AutomaticUpdateAgent;
using Xunit;

namespace UpdateAgent.Tests
{
    [Collection("Forms")]
    public class UpdateTests
    {
        /// <summary>
        /// Against the data folder's installed list, new.dll is new, changed.dll differs in size (3
        /// against 11) and same.dll is identical. optional.dll is in a checked group, but no saved
        /// groups exist, so it is not wanted.
        /// </summary>
        private const string List =
            "<update><updateList>" +
            "<file path=\"[%PROGRAM%]\\bin\" name=\"new.dll\" relativeDir=\"/bin\" size=\"7\" />" +
            "<file path=\"[%PROGRAM%]\" name=\"changed.dll\" relativeDir=\"\" size=\"11\" />" +
            "<file path=\"[%PROGRAM%]\" name=\"same.dll\" relativeDir=\"\" size=\"4\" />" +
            "<file path=\"[%PROGRAM%]\" name=\"optional.dll\" relativeDir=\"\" size=\"8\" />" +
            "</updateList>" +
            "<subgroup id=\"opt\" isRequired=\"no\" isChecked=\"yes\"><file name=\"optional.dll\" /></subgroup>" +
            "</update>";

        /// <summary>
        /// Shows the Mandatory Update dialog for a new UpdateManager, as Main does, and returns its
        /// result and the progress text it showed last; lateShow shows it only once the update has ended.
        /// </summary>
        private static ErrorCodes ShowMandatoryUpdate(string url, string dataFolder, out string progressText, bool lateShow = false)
        {
            string shownText = null;
            UpdateManager manager = new UpdateManager(url, "Test");
            // Replaces the path under ApplicationData so the test's own folder is used.
            manager.AppDataFolder = dataFolder;
            // Stays ERR_INSTALLATION_INTERRUPTED if the dialog never sets a result; the late-show
            // loop also reads that value as "not finished yet".
            ErrorCodes result = ErrorCodes.ERR_INSTALLATION_INTERRUPTED;
            Thread dialogThread = new Thread(() =>
            {
                using (MandatoryUpdate mandatoryUpdate = new MandatoryUpdate(manager))
                {
                    // Waits until the dialog's errCode leaves its initial value, that is, until
                    // the update has ended, and then half a second more before showing.
                    while (lateShow && mandatoryUpdate.errCode == ErrorCodes.ERR_INSTALLATION_INTERRUPTED)
                        Thread.Sleep(50);
                    if (lateShow)
                        Thread.Sleep(500);
                    mandatoryUpdate.ShowDialog();
                    result = mandatoryUpdate.errCode;
                    // Looks the label up by control name among the dialog's top-level controls.
                    shownText = mandatoryUpdate.Controls["installationPanelLabel1"].Text;
                }
            });
            dialogThread.IsBackground = true;
            // Windows Forms dialogs need a single-threaded apartment.
            dialogThread.SetApartmentState(ApartmentState.STA);
            dialogThread.Start();
            Assert.True(dialogThread.Join(60000), "the dialog did not close");
            progressText = shownText;
            return result;
        }

        [Fact]
        public void DownloadsTheNewAndChangedFilesTheGroupsAllowThenFindsNoUpdates()
        {
            using (TestFolder server = new TestFolder())
            using (TestFolder data = new TestFolder())
            using (FolderServer http = new FolderServer(server.Path))
            {
                server.Write("updateList.xml", List);
                server.Write("bin/new.dll", "new dll");
                server.Write("changed.dll", "changed dll");
                server.Write("same.dll", "same");
                server.Write("optional.dll", "optional");
                data.Write("updateList.xml",
                    "<update><updateList>" +
                    "<file path=\"[%PROGRAM%]\" name=\"changed.dll\" relativeDir=\"\" size=\"3\" />" +
                    "<file path=\"[%PROGRAM%]\" name=\"same.dll\" relativeDir=\"\" size=\"4\" />" +
                    "</updateList></update>");
                // Shown late, the dialog handles every progress event after the download.
                string progressText;
                Assert.Equal(ErrorCodes.UPDATES_DOWNLOADED, ShowMandatoryUpdate(http.Url, data.Path, out progressText, true));
                // The last progress text must show completion.
                Assert.EndsWith("[100%]", progressText);

                string tmp = data.Combine("$$TMP$$");
                // same.dll is absent because it is already installed, and optional.dll because its
                // group was not saved; the list and succes.dat sit beside the two downloads.
                Assert.Equal(new[] { "bin/new.dll", "changed.dll", "succes.dat", "updateList.xml" },
                    Directory.GetFiles(tmp, "*", SearchOption.AllDirectories)
                        .Select(f => f.Substring(tmp.Length + 1).Replace(Path.DirectorySeparatorChar, '/')).OrderBy(f => f));
                Assert.Equal("new dll", File.ReadAllText(data.Combine("$$TMP$$/bin/new.dll")));
                Assert.Equal("changed dll", File.ReadAllText(data.Combine("$$TMP$$/changed.dll")));

                // Making the server's list the installed one marks every entry, optional.dll
                // included, as installed, so the second run finds nothing to fetch.
                File.Copy(data.Combine("$$TMP$$/updateList.xml"), data.Combine("updateList.xml"), true);
                Assert.Equal(ErrorCodes.NO_UPDATES, ShowMandatoryUpdate(http.Url, data.Path, out progressText));
            }
        }

        [Fact]
        public void AServerThatIsNotThereEndsTheUpdateEvenBeforeTheDialogIsShown()
        {
            using (TestFolder data = new TestFolder())
            {
                string progressText;
                Assert.Equal(ErrorCodes.ERR_SERVER_UNAVAILABLE,
                    ShowMandatoryUpdate("http://127.0.0.1:" + FolderServer.FreePort() + "/", data.Path, out progressText, true));
            }
        }
    }
}
