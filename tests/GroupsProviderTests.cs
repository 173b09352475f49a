/*
 * Checks which file names GroupsProvider includes on install and on update, using one document
 * with a required group, a checked group and an optional group. The optional group also holds a
 * logo entry, and req.dll, a name that the required group holds too.
 */
using System.Collections.Generic;
using System.Xml;
using AutomaticUpdateAgent;
using Xunit;

namespace UpdateAgent.Tests
{
    public class GroupsProviderTests
    {
        private static GroupsProvider Provider()
        {
            XmlDocument doc = new XmlDocument();
            // "Yes" and "TRUE" are expected to count as true, and "no" as false.
            doc.LoadXml(
                "<update><updateList />" +
                "<subgroup id=\"req\" isRequired=\"Yes\"><file name=\"req.dll\" /></subgroup>" +
                "<subgroup id=\"chk\" isChecked=\"TRUE\"><file name=\"chk.dll\" /></subgroup>" +
                "<subgroup id=\"opt\" isRequired=\"no\" isChecked=\"no\">" +
                "<file name=\"opt.dll\" /><file name=\"logo.png\" fileType=\"1\" /><file name=\"req.dll\" />" +
                "</subgroup>" +
                "</update>");
            return new GroupsProvider(doc);
        }

        [Fact]
        public void OnInstallAFileIsIncludedOutsideAnyGroupAsLogoOrInARequiredOrCheckedGroup()
        {
            GroupsProvider provider = Provider();

            // free.dll is in no subgroup, so nothing restricts it.
            Assert.True(provider.IsNeedIncludeFileInstall("free.dll"));
            // fileType="1" keeps logo.png in, although its group is neither required nor checked.
            Assert.True(provider.IsNeedIncludeFileInstall("logo.png"));
            // req.dll is also in the optional group; membership in the required one decides.
            Assert.True(provider.IsNeedIncludeFileInstall("req.dll"));
            Assert.True(provider.IsNeedIncludeFileInstall("chk.dll"));
            Assert.False(provider.IsNeedIncludeFileInstall("opt.dll"));
        }

        [Fact]
        public void OnUpdateTheSavedGroupsReplaceTheCheckedOnes()
        {
            using (TestFolder data = new TestFolder())
            {
                GroupsProvider provider = Provider();
                // The new folder holds no saved groups, so opt.dll stays out.
                Assert.False(provider.IsNeedIncludeFileUpdate("opt.dll", GroupsProvider.LoadSelectedGroups(data.Path)));

                GroupsProvider.SaveSelectedGroups(new List<string> { "opt" }, data.Path);
                List<string> saved = GroupsProvider.LoadSelectedGroups(data.Path);

                Assert.Equal(new[] { "opt" }, saved);
                Assert.True(provider.IsNeedIncludeFileUpdate("opt.dll", saved));
                Assert.True(provider.IsNeedIncludeFileUpdate("req.dll", saved));
                Assert.True(provider.IsNeedIncludeFileUpdate("free.dll", saved));
                // A logo file is included even when no group is selected.
                Assert.True(provider.IsNeedIncludeFileUpdate("logo.png", new List<string>()));
                // Once a saved list is given, chk's isChecked no longer counts.
                Assert.False(provider.IsNeedIncludeFileUpdate("chk.dll", saved));
            }
        }
    }
}
