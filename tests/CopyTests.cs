/*
 * Checks Copy.exe, the program that installs files from the data folder's $$TMP$$ according to
 * updateList.xml, by what it leaves on disk. Two tests start it as a separate process from its own
 * folder and read its exit code. The cancel test calls its Main in this process, so that Copy's
 * error dialog appears in Application.OpenForms, where a helper thread can answer it.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UpdateAgent.Tests
{
    // The tests that show a form run one at a time, so that a test finds its own form.
    [Collection("Forms")]
    public class CopyTests
    {
        /// <summary>
        /// Runs Copy.exe from a folder of its own, which holds no AutomaticUpdateAgent.exe, and
        /// returns its exit code as the program returned it.
        /// </summary>
        private static int RunCopy(TestFolder runFolder, params string[] args)
        {
            string exe = runFolder.Combine("Copy.exe");
            // The test assembly's reference to Copy supplies the executable, copied under the name
            // Copy.exe into the run folder.
            File.Copy(typeof(Copy.Program).Assembly.Location, exe);
            // Arguments are joined with single spaces and not quoted, so an argument containing a
            // space would split in two. The first test writes the space in its program folder as
            // <SPC> and still expects files in the real folder.
            ProcessStartInfo psi = new ProcessStartInfo(exe, string.Join(" ", args));
            psi.UseShellExecute = false;
            // Under Mono this makes file calls accept the backslash paths and mismatched case the
            // program uses; on Windows the variable has no effect.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(psi))
            {
                // A run longer than a minute fails the test instead of blocking it.
                Assert.True(process.WaitForExit(60000));
                // Only the low byte of the exit code is kept, as a signed value, so -1 reads the
                // same everywhere. For example, an exit status of 255 on Unix and 0xFFFFFFFF on
                // Windows both become -1.
                return unchecked((sbyte)process.ExitCode);
            }
        }

        [Fact]
        public void CopiesTheListedFilesKeepsTheListAndClearsTheTemporaryFolder()
        {
            using (TestFolder root = new TestFolder())
            using (TestFolder run = new TestFolder())
            {
                string data = root.Combine("data");
                string program = root.Combine("prog dir");
                // Each entry tests one rule: a nested program folder, the data folder via
                // [%APPDATA%], a plain replacement, an unreplaceble flag written as " TRUE ", a
                // path leading out of the program folder, and the agent itself.
                root.Write("data/$$TMP$$/updateList.xml",
                    "<update><updateList>" +
                    "<file path=\"[%PROGRAM%]\\bin\\sub\" name=\"a.dll\" relativeDir=\"/bin/sub\" unreplaceble=\"false\" />" +
                    "<file path=\"[%APPDATA%]\" name=\"settings.ini\" relativeDir=\"/data\" />" +
                    "<file path=\"[%PROGRAM%]\" name=\"main.dll\" relativeDir=\"\" unreplaceble=\"false\" />" +
                    "<file path=\"[%PROGRAM%]\" name=\"user.cfg\" relativeDir=\"\" unreplaceble=\" TRUE \" />" +
                    "<file path=\"[%PROGRAM%]\\..\\outside\" name=\"x.dll\" relativeDir=\"\" />" +
                    "<file path=\"[%PROGRAM%]\" name=\"AutomaticUpdateAgent.exe\" relativeDir=\"\" />" +
                    "</updateList></update>");
                root.Write("data/$$TMP$$/bin/sub/a.dll", "new a");
                root.Write("data/$$TMP$$/data/settings.ini", "new settings");
                root.Write("data/$$TMP$$/main.dll", "new main");
                root.Write("data/$$TMP$$/user.cfg", "new user");
                root.Write("data/$$TMP$$/x.dll", "new x");
                root.Write("data/$$TMP$$/AutomaticUpdateAgent.exe", "new agent");
                root.Write("data/$$TMP$$/succes.dat", "");
                root.Write("prog dir/main.dll", "old main");
                root.Write("prog dir/user.cfg", "old user");

                // Passes the data folder and then the program folder, and requires exit code 0.
                Assert.Equal(0, RunCopy(run, data, program.Replace(" ", "<SPC>")));

                Assert.Equal("new a", File.ReadAllText(root.Combine("prog dir/bin/sub/a.dll")));
                Assert.Equal("new settings", File.ReadAllText(root.Combine("data/settings.ini")));
                Assert.Equal("new main", File.ReadAllText(root.Combine("prog dir/main.dll")));
                // The test expects " TRUE " to count as set despite the spaces and case, so the
                // existing file is kept.
                Assert.Equal("old user", File.ReadAllText(root.Combine("prog dir/user.cfg")));
                // A path leading outside the program folder is not written.
                Assert.False(File.Exists(root.Combine("outside/x.dll")));
                // The agent's own file is left out even though the list names it.
                Assert.False(File.Exists(root.Combine("prog dir/AutomaticUpdateAgent.exe")));
                // The list ends up in the data folder, where UpdateManager reads it as the
                // installed list.
                Assert.Contains("main.dll", File.ReadAllText(root.Combine("data/updateList.xml")));
                // Success removes $$TMP$$ and leaves no Rollback folder.
                Assert.False(Directory.Exists(root.Combine("data/$$TMP$$")));
                Assert.False(Directory.Exists(root.Combine("data/Rollback")));
            }
        }

        [Fact]
        public void FewerThanTwoArgumentsOrAnUnreadableListReturnMinusOne()
        {
            using (TestFolder root = new TestFolder())
            using (TestFolder run = new TestFolder())
            using (TestFolder secondRun = new TestFolder())
            {
                string data = root.Combine("data");
                string program = root.Combine("prog");
                // An unclosed document, so the list cannot be parsed.
                root.Write("data/$$TMP$$/updateList.xml", "<update><updateList>");
                root.Write("data/$$TMP$$/a.dll", "new a");
                Directory.CreateDirectory(program);

                // With only the data folder given, the run fails.
                Assert.Equal(-1, RunCopy(run, data));
                Assert.Equal(-1, RunCopy(secondRun, data, program));

                // Neither failure copies anything or touches $$TMP$$.
                Assert.Empty(Directory.GetFileSystemEntries(program));
                Assert.True(File.Exists(root.Combine("data/$$TMP$$/a.dll")));
            }
        }

        [Fact]
        public void CancelPutsTheReplacedFilesBackWhereTheyWere()
        {
            using (TestFolder root = new TestFolder())
            {
                string data = root.Combine("data");
                string program = root.Combine("prog");
                root.Write("data/$$TMP$$/updateList.xml",
                    "<update><updateList>" +
                    "<file path=\"[%PROGRAM%]\\bin\" name=\"a.dll\" relativeDir=\"\" />" +
                    "<file path=\"[%PROGRAM%]\\blocked\" name=\"b.dll\" relativeDir=\"\" />" +
                    "</updateList></update>");
                root.Write("data/$$TMP$$/a.dll", "new a");
                root.Write("data/$$TMP$$/b.dll", "new b");
                // A file of the same name in the data folder, which the rollback must not touch.
                root.Write("data/a.dll", "data a");
                root.Write("prog/bin/a.dll", "old a");
                // A file named blocked makes the folder prog\blocked impossible to create.
                root.Write("prog/blocked", "a file where b.dll's folder should be");
                // The agent that Copy.exe starts at the end: here a copy of Copy.exe, which finds no list.
                File.Copy(typeof(Copy.Program).Assembly.Location, root.Combine("prog/AutomaticUpdateAgent.exe"));

                // b.dll's folder can't be made, so its copy fails until the user presses Cancel.
                Thread canceller = new Thread(() =>
                {
                    // Polls until Copy's dialog opens; the Forms collection keeps other tests'
                    // forms out, so index 0 is that dialog.
                    while (Application.OpenForms.Count == 0)
                        Thread.Sleep(100);
                    Form box = Application.OpenForms[0];
                    // Invoke runs the assignment on the form's own thread, and setting
                    // DialogResult closes the modal dialog.
                    box.Invoke(new MethodInvoker(() => box.DialogResult = DialogResult.Cancel));
                });
                // A background thread cannot keep the test process alive if no dialog ever
                // appears.
                canceller.IsBackground = true;
                canceller.Start();
                // Main is private and static, so it is reached by reflection; in this case it
                // returns 0 even though the user cancelled.
                Assert.Equal(0, typeof(Copy.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { new[] { data, program } }));

                // a.dll was replaced before b.dll failed, and Cancel put the old contents back.
                Assert.Equal("old a", File.ReadAllText(root.Combine("prog/bin/a.dll")));
                Assert.Equal("data a", File.ReadAllText(root.Combine("data/a.dll")));
                Assert.False(Directory.Exists(root.Combine("data/Rollback")));
                // The list stays in $$TMP$$ and no installed list is written, so a later update
                // still counts every entry as new.
                Assert.True(File.Exists(root.Combine("data/$$TMP$$/updateList.xml")));
                Assert.False(File.Exists(root.Combine("data/updateList.xml")));
            }
        }
    }
}
