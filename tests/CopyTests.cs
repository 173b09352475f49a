using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace UpdateAgent.Tests
{
    public class CopyTests
    {
        /// <summary>
        /// Runs Copy.exe from a folder of its own, which holds no AutomaticUpdateAgent.exe, and
        /// returns its exit code as the program returned it.
        /// </summary>
        private static int RunCopy(TestFolder runFolder, params string[] args)
        {
            string exe = runFolder.Combine("Copy.exe");
            File.Copy(typeof(Copy.Program).Assembly.Location, exe);
            ProcessStartInfo psi = new ProcessStartInfo(exe, string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(psi))
            {
                Assert.True(process.WaitForExit(60000));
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

                Assert.Equal(0, RunCopy(run, data, program.Replace(" ", "<SPC>")));

                Assert.Equal("new a", File.ReadAllText(root.Combine("prog dir/bin/sub/a.dll")));
                Assert.Equal("new settings", File.ReadAllText(root.Combine("data/settings.ini")));
                Assert.Equal("new main", File.ReadAllText(root.Combine("prog dir/main.dll")));
                Assert.Equal("old user", File.ReadAllText(root.Combine("prog dir/user.cfg")));
                Assert.False(File.Exists(root.Combine("outside/x.dll")));
                Assert.False(File.Exists(root.Combine("prog dir/AutomaticUpdateAgent.exe")));
                Assert.Contains("main.dll", File.ReadAllText(root.Combine("data/updateList.xml")));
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
                root.Write("data/$$TMP$$/updateList.xml", "<update><updateList>");
                root.Write("data/$$TMP$$/a.dll", "new a");
                Directory.CreateDirectory(program);

                Assert.Equal(-1, RunCopy(run, data));
                Assert.Equal(-1, RunCopy(secondRun, data, program));

                Assert.Empty(Directory.GetFileSystemEntries(program));
                Assert.True(File.Exists(root.Combine("data/$$TMP$$/a.dll")));
            }
        }

        [Fact]
        public void RollBackPutsTheBackupsBackIntoTheFolderThatHoldsRollback()
        {
            using (TestFolder root = new TestFolder())
            {
                root.Write("Rollback/a.dll", "backup");
                root.Write("a.dll", "new");

                typeof(Copy.Program).GetMethod("RollBack", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { root.Path + "\\Rollback" });

                Assert.Equal("backup", File.ReadAllText(root.Combine("a.dll")));
                Assert.False(Directory.Exists(root.Combine("Rollback")));
            }
        }
    }
}
