/*
 * Reads an update list in XML into groups of files, then decides for a given file name whether it
 * goes into an install or an update. The constructor turns every "subgroup" element into a
 * GroupItem whose nested "file" elements become FileItems, all held in the public groups list.
 * IsNeedIncludeFileInstall and IsNeedIncludeFileUpdate both start from IsFileInGroup and
 * IsFileInFiles, which scan that list in order. They include a file that no group lists, or one
 * marked Logo, and otherwise look at the groups holding it. A separate small XML file keeps a list
 * of group IDs: SaveSelectedGroups writes it and LoadSelectedGroups reads it back.
 */
using System;
using System.Collections.Generic;

using System.Xml;

namespace AutomaticUpdateAgent
{
    public class GroupsProvider
    {
        /// <summary>
        /// Holds groups in the document order of their "subgroup" elements; the constructor fills
        /// it once.
        /// </summary>
        public List<GroupItem> groups = new List<GroupItem>();
        public GroupItem DefaultGroupItem;

        /// <summary>
        /// Attributes that are missing leave the GroupItem defaults, which are empty strings and
        /// false.
        /// </summary>
        public GroupsProvider(XmlDocument doc)
        {

            // GetElementsByTagName searches the whole document at any depth, so a subgroup nested
            // inside another is read as its own group as well.
            XmlNodeList subGroups = doc.GetElementsByTagName("subgroup");
            for (int i = 0; i < subGroups.Count; i++)
            {
                GroupItem groupItem = new GroupItem();

                if (subGroups[i].Attributes["name"] != null)
                    groupItem.Name = subGroups[i].Attributes["name"].Value;
                if (subGroups[i].Attributes["id"] != null)
                    groupItem.ID = subGroups[i].Attributes["id"].Value;
                // Accepts "true" or "yes" in any letter case; any other value, for example "1",
                // gives false.
                if (subGroups[i].Attributes["isRequired"] != null)
                    groupItem.IsRequired = (subGroups[i].Attributes["isRequired"].Value.ToLower() == "true" ||
                        subGroups[i].Attributes["isRequired"].Value.ToLower() == "yes");
                if (subGroups[i].Attributes["isChecked"] != null)
                    groupItem.IsChecked = (subGroups[i].Attributes["isChecked"].Value.ToLower() == "true" ||
                        subGroups[i].Attributes["isChecked"].Value.ToLower() == "yes");
                if (subGroups[i].Attributes["description"] != null)
                    groupItem.Description = subGroups[i].Attributes["description"].Value;
                if (subGroups[i].Attributes["market"] != null)
                    groupItem.Market = subGroups[i].Attributes["market"].Value;
                if (subGroups[i].Attributes["type"] != null)
                    groupItem.Type = subGroups[i].Attributes["type"].Value;
                if (subGroups[i].Attributes["website"] != null)
                    groupItem.WebSite = subGroups[i].Attributes["website"].Value;
                if (subGroups[i].Attributes["registerDemo"] != null)
                    groupItem.registerDemo = subGroups[i].Attributes["registerDemo"].Value;
                if (subGroups[i].Attributes["registerReal"] != null)
                    groupItem.registerReal = subGroups[i].Attributes["registerReal"].Value;
                // A value that is not a number throws and is swallowed, so GroupType keeps its
                // default of zero; the cast does not check the number, so "7" is stored as
                // (GroupType)7.
                try
                {
                    if (subGroups[i].Attributes["groupType"] != null)
                        groupItem.GroupType = (GroupType)int.Parse(subGroups[i].Attributes["groupType"].Value);
                }
                catch { }

                {
                    // Searching from the subgroup element finds files at any depth below it, so a
                    // file inside a nested subgroup belongs to both the outer and the inner group.
                    XmlNodeList files = ((XmlElement)subGroups[i]).GetElementsByTagName("file");
                    for (int j = 0; j < files.Count; j++)
                    {
                        FileItem fileItem = new FileItem();
                        if (files[j].Attributes["name"] != null)
                            fileItem.Name = files[j].Attributes["name"].Value;
                        // Only "yes" in any letter case sets isRun; unlike isRequired, "true"
                        // gives false here.
                        if (files[j].Attributes["isRun"] != null)
                            fileItem.isRun = files[j].Attributes["isRun"].Value.ToLower() == "yes";
                        // "0" gives File and "1" gives Logo; a missing or non-numeric value leaves
                        // File, the enum's zero value.
                        try
                        {
                            if (files[j].Attributes["fileType"] != null)
                                fileItem.FileType = (FileType)int.Parse(files[j].Attributes["fileType"].Value);
                        }
                        catch { }
                        groupItem.files.Add(fileItem);
                    }
                }
                groups.Add(groupItem);

            }

            Dictionary<string, GroupItem> d = new Dictionary<string, GroupItem>();

            for (int n = 0; n < groups.Count; n++)
            {
                d[groups[n].ID] = groups[n];
            }
            d.Clear();
        }

        /// <summary>
        /// Есть ли файл в группе
        /// </summary>
        public List<GroupItem> IsFileInGroup(string file)
        {
            List<GroupItem> glist = new List<GroupItem>();
            // Collects each group that has a file whose Name matches exactly, with case-sensitive
            // string equality; the result is empty when no group lists the file.
            for (int i = 0; i < groups.Count; i++)
            {
                FileItem fi = groups[i].IsFileInGroup(file);
                if (fi != null && !glist.Contains(groups[i]))
                {
                    glist.Add(groups[i]);
                }
            }
            return glist;
        }

        /// <summary>
        /// Есть ли файл в группе
        /// </summary>
        public List<FileItem> IsFileInFiles(string file)
        {
            List<FileItem> glist = new List<FileItem>();
            for (int i = 0; i < groups.Count; i++)
            {
                // GroupItem.IsFileInGroup returns only the first match in each group, so a second
                // entry with the same name in one group is not collected.
                FileItem fi = groups[i].IsFileInGroup(file);
                if (fi != null && !glist.Contains(fi))
                {
                    glist.Add(fi);
                }
            }
            return glist;
        }

        /// <summary>
        /// Нужно ли включать файл в обновление при установке
        /// </summary>
        public bool IsNeedIncludeFileInstall(string updName)
        {
            List<GroupItem> glist = IsFileInGroup(updName);
            List<FileItem> flist = IsFileInFiles(updName);
            // A file that no group lists is always included.
            if (glist == null || flist == null || glist.Count == 0 || flist.Count == 0)
            {
                return true;
            }
            bool isFind = false;
            // A Logo entry in any group includes the file, whatever the state of its groups; for
            // example a Logo in an unchecked, optional group still gives true.
            for (int i = 0; i < flist.Count; i++)
            {
                if (flist[i].FileType == FileType.Logo)
                {
                    isFind = true;
                    break;
                }
            }
            if (!isFind)
            {
                // Otherwise the file is included when at least one group holding it is required or
                // checked.
                for (int i = 0; i < glist.Count; i++)
                {
                    if (glist[i].IsRequired || glist[i].IsChecked)
                    {
                        isFind = true;
                        break;
                    }
                }
            }
            return isFind;
        }

        /// <summary>
        /// Нужно ли включать файл в обновление при апдейте
        /// </summary>
        public bool IsNeedIncludeFileUpdate(string updName, List<string> installedGroups)
        {
            List<GroupItem> glist = IsFileInGroup(updName);
            List<FileItem> flist = IsFileInFiles(updName);
            if (glist == null || flist == null || glist.Count == 0 || flist.Count == 0)
            {
                return true;
            }
            bool isFind = false;
            for (int i = 0; i < flist.Count; i++)
            {
                if (flist[i].FileType == FileType.Logo)
                {
                    isFind = true;
                    break;
                }
            }
            if (!isFind)
            {
                for (int i = 0; i < glist.Count; i++)
                {
                    // Same rule as the install case, except that a group counts when its ID is in
                    // installedGroups rather than when it is checked; installedGroups is read only
                    // when this loop runs.
                    if (glist[i].IsRequired || installedGroups.Contains(glist[i].ID))
                    {
                        isFind = true;
                        break;
                    }
                }
            }
            return isFind;
        }

        /// <summary>
        /// Reads the first "subGroups" element of subGroups.ini in appDataFolder and takes the "id"
        /// of each child. Any failure is swallowed, whether a missing file, bad XML or a child with
        /// no id. In that case the IDs read so far are returned, and an empty list if it failed
        /// before the first.
        /// </summary>
        public static List<string> LoadSelectedGroups(string appDataFolder)
        {
            List<string> groups = new List<string>();

            try
            {
                XmlDocument d = new XmlDocument();
                d.Load(appDataFolder + "\\subGroups.ini");
                if (d.GetElementsByTagName("subGroups").Count > 0)
                {
                    XmlNode n = d.GetElementsByTagName("subGroups")[0];
                    foreach (XmlNode child in n.ChildNodes)
                    {
                        groups.Add(child.Attributes["id"].Value);
                    }
                }
            }
            catch { }

            return groups;
        }

        /// <summary>
        /// Writes one "subGroup" element per ID under a "subGroups" root, replacing subGroups.ini;
        /// errors are swallowed, so the caller cannot tell whether it was saved.
        /// </summary>
        public static void SaveSelectedGroups(List<string> list, string appDataFolder)
        {
            try
            {
                XmlDocument d = new XmlDocument();
                XmlElement groupNode = d.CreateElement("subGroups");
                foreach (string id in list)
                {
                    XmlElement node = d.CreateElement("subGroup");
                    XmlAttribute idAtt = d.CreateAttribute("id");
                    idAtt.Value = id;

                    node.Attributes.Append(idAtt);
                    groupNode.AppendChild(node);
                }
                d.AppendChild(groupNode);
                d.Save(appDataFolder + "\\subGroups.ini");
            }
            catch { }
        }
    }

    /// <summary>
    /// One subgroup of the update list; its string fields start empty, so attributes that were not
    /// given read as "".
    /// </summary>
    public class GroupItem
    {
        public string Name = "";
        public string Description = "";
        public string ID = "";
        public string WebSite = "";
        public string Market = "";
        public string Type = "";

        public string registerDemo = "";
        public string registerReal = "";
        public bool IsRequired = false;
        public bool IsChecked = false;

        public GroupType GroupType;

        public List<FileItem> files = new List<FileItem>();

        /// <summary>
        /// Есть ли файл в группе
        /// </summary>
        public FileItem IsFileInGroup(string file)
        {
            // Returns the first file whose Name equals the given name exactly, or null when there
            // is none.
            for (int i = 0; i < files.Count; i++)
            {
                if (files[i].Name == file)
                {
                    return files[i];
                }
            }
            return null;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class FileItem
    {
        public string Name = "";
        public bool isRun = false;
        public FileType FileType;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Pairs a group with one of its file entries.
    /// </summary>
    public class GroupSearchItem
    {
        public GroupItem GroupItem;
        public FileItem FileItem;

        public GroupSearchItem(GroupItem GroupItem, FileItem FileItem)
        {
            this.FileItem = FileItem;
            this.GroupItem = GroupItem;
        }
    }

    /// <summary>
    /// Тип группы, в списке обновления задается числом (groupType)
    /// </summary>
    public enum GroupType
    {
    }

    /// <summary>
    /// Тип файла, в списке обновления задается числом (fileType); Logo включается всегда
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// File is the zero value, so a fileType of "0" or none at all gives File, and "1" gives
        /// Logo.
        /// </summary>
        File,
        Logo
    }

}
