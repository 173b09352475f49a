/*
 * Shows FileGroup entries as a two-level tree of group nodes with subgroup children, and lets the
 * user pick which subgroups to install. Setting Files rebuilds the tree, ticks every subgroup and
 * locks the required ones. While it builds, it keeps a running kilobyte total that lives only as
 * the first word of lblSize's text and is reparsed on every change. The AfterCheck handler is
 * detached during the build and attached afterwards, so only the user's later ticks and unticks
 * move the total. FilesTarget and SubGroupsTarget read the ticked children back, and FilesTarget
 * maps them to file names through _files.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace AutomaticUpdateAgent
{
    public partial class SelectedInstallFilesUC : UserControl
    {        
        /// <summary>
        /// Source data for the tree. FilesTarget walks its values, so Files must be set to a
        /// non-null dictionary before FilesTarget is read.
        /// </summary>
        Dictionary<string, FileGroup> _files;
        /// <summary>
        /// Holds the list most recently returned by FilesTarget.
        /// </summary>
        List<string> _filesTarget;
        public SelectedInstallFilesUC()
        {
            InitializeComponent();
            lblDesc.Text = Resources.getResource("description");
        }

        public Dictionary<string, FileGroup> Files
        {
            get
            {
                return _files;
            }
            set
            {
                treeViewGroups.AfterCheck -= treeViewGroups_AfterCheck;
                _files = value;
                // The total restarts from an empty label, which parses to 0 on the first addition.
                lblSize.Text = "";
                treeViewGroups.Nodes.Clear();
                if (value != null)
                {
                    TreeNode[] nodes;
                    CustomTreeNode gparent, gchild;
                    int _size; string _temp; TreeNode[] gchilds; int k, nc;
                    foreach (FileGroup f in _files.Values)
                    {
                        // Searches only top-level nodes, matching on Name, which is set to the
                        // group text just below.
                        nodes = treeViewGroups.Nodes.Find(f.Group, false);
                        if (nodes.Length == 0)
                        {
                            gparent = new CustomTreeNode();
                            gparent.SortIndex = f.SortIndex;
                            // A positive SortIndex places the group at SortIndex - 1, so SortIndex
                            // 2 lands at position 1. Zero or negative values are appended.
                            if (gparent.SortIndex > 0)
                            {
                                treeViewGroups.Nodes.Insert(gparent.SortIndex - 1, gparent);
                            }
                            else
                            {
                                treeViewGroups.Nodes.Add(gparent);
                            }
                            gparent.Text = gparent.Name = f.Group;
                            gchild = new CustomTreeNode();
                            // A non-numeric SubGroupID leaves SortIndex at 0.
                            int.TryParse(f.SubGroupID, out gchild.SortIndex);
                            gchild.Tag = f.Description;
                            treeViewGroups.Nodes[f.Group].Nodes.Add(gchild);
                            gchild.Size = f.IntSize;
                            gchild.Text = gchild.Name = f.SubGroup; 
                            treeViewGroups.SetChecked(gchild, StateTreeView.CheckState.Checked);
                            _size = 0;
                            // Integer division drops the remainder. For example, "1200 KB" plus a
                            // child of 2500 becomes 1200 + 2 = "1202 KB".
                            _temp = lblSize.Text.Split(' ')[0];
                            int.TryParse(_temp, out _size);
                            _size += gchild.Size / 1000;
                            lblSize.Text = _size.ToString()+" KB";
                            // Set after Checked; both states count as selected when the selection
                            // is read back.
                            if (f.IsRequired)
                                treeViewGroups.SetChecked(gchild, StateTreeView.CheckState.DisabledChecked);

                            treeViewGroups.ExpandAll();
                        }
                        else
                        {
                            // Looks for the subgroup only within this group, so the same subgroup
                            // name under another group makes a separate node.
                            gchilds = nodes[0].Nodes.Find(f.SubGroup, false);
                            if (gchilds.Length == 0)
                            {
                                gchild = new CustomTreeNode();
                                int.TryParse(f.SubGroupID, out gchild.SortIndex);
                                gchild.Tag = f.Description;
                                nc = nodes[0].Nodes.Count;
                                // Inserts before the first sibling with a larger SortIndex, so
                                // siblings 1 and 3 take a new 2 at index 1. Equal or smaller
                                // values go later, and the last pass appends. A group always has
                                // at least one child here, so the loop runs.
                                for (k = 0; k < nc; k++)
                                {
                                    if (((CustomTreeNode)nodes[0].Nodes[k]).SortIndex > gchild.SortIndex)
                                    {
                                        nodes[0].Nodes.Insert(k, gchild);
                                        break;
                                    }
                                    else
                                        if (k + 1 == nc)
                                            nodes[0].Nodes.Add(gchild);
                                }
                                gchild.Size = f.IntSize;
                                gchild.Text = gchild.Name = f.SubGroup;
                                treeViewGroups.SetChecked(gchild, StateTreeView.CheckState.Checked);
                                _size = 0;
                                _temp = lblSize.Text.Split(' ')[0];
                                int.TryParse(_temp, out _size);
                                _size += gchild.Size / 1000;
                                lblSize.Text = _size.ToString() + " KB";
                                if (f.IsRequired)
                                    treeViewGroups.SetChecked(gchild, StateTreeView.CheckState.DisabledChecked);

                                treeViewGroups.ExpandAll();
                            }
                            else
                            {
                                ((CustomTreeNode)gchilds[0]).Size += f.IntSize;
                                // A second file in an existing subgroup merges into that node. The
                                // total grows by the node's change in whole KB, which an untick of
                                // the node takes off again.
                                _size = 0;
                                _temp = lblSize.Text.Split(' ')[0];
                                int.TryParse(_temp, out _size);
                                // For example, a node of 1800 that gains 700 becomes 2500, so the
                                // total rises by 2 - 1 = 1 KB.
                                _size += ((CustomTreeNode)gchilds[0]).Size / 1000 - (((CustomTreeNode)gchilds[0]).Size - f.IntSize) / 1000;
                                lblSize.Text = _size.ToString() + " KB";
                            }
                        }
                    }
                    // Reattached only after a non-null build. A null value clears the tree and
                    // leaves the handler detached.
                    treeViewGroups.AfterCheck += treeViewGroups_AfterCheck;
                }
            }
        }

        public List<string> FilesTarget
        {
            get
            {
                // Collects the text of every ticked or locked child across all groups, then
                // returns the Name of each FileGroup whose SubGroup matches one of them. Matching
                // uses the subgroup text alone, not the group.
                List<string> result = new List<string>();
                List<string> selectedSubGroups = new List<string>();

                foreach (TreeNode parentNode in treeViewGroups.Nodes)
				{
					foreach (TreeNode childNode in parentNode.Nodes)
					{
						if (treeViewGroups.GetChecked(childNode) == StateTreeView.CheckState.Checked ||
                            treeViewGroups.GetChecked(childNode) == StateTreeView.CheckState.DisabledChecked)
						{
							selectedSubGroups.Add(childNode.Text);
						}
					}
				}

                foreach (FileGroup existFileGroup in _files.Values)
                {
                    if (selectedSubGroups.Contains(existFileGroup.SubGroup))
                        result.Add(existFileGroup.Name);
                }

                // The list is rebuilt on each read, and the field keeps the latest copy.
                _filesTarget = result;
                return _filesTarget;
            }        
        }

        /// <summary>
        /// Same walk as FilesTarget, but returns the subgroup texts themselves. A name appears once
        /// per ticked node, so it can repeat across groups.
        /// </summary>
        public List<string> SubGroupsTarget
        {
            get
            {
                List<string> subGroups = new List<string>();

                foreach (TreeNode parentNode in treeViewGroups.Nodes)
                {
                    foreach (TreeNode childNode in parentNode.Nodes)
                    {
                        if (treeViewGroups.GetChecked(childNode) == StateTreeView.CheckState.Checked ||
                            treeViewGroups.GetChecked(childNode) == StateTreeView.CheckState.DisabledChecked)
                        {
                            subGroups.Add(childNode.Text);
                        }
                    }
                }
                return subGroups;
            }
        }

        /// <summary>
        /// Subgroup nodes carry their description in Tag. Group nodes have none, so clicking one
        /// clears the box.
        /// </summary>
        private void treeViewGroups_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag is string)
                tbDescr.Text = (e.Node.Tag as string);
            else
                tbDescr.Text = string.Empty;
        }
        
        /// <summary>
        /// Moves the total by the node's size in whole KB: it adds when the node ends ticked or
        /// locked and subtracts otherwise. For example, "5 KB" with a 2500-byte node unticked
        /// becomes "3 KB".
        /// </summary>
        private void treeViewGroups_AfterCheck(object sender, TreeViewEventArgs e)
        {
            StateTreeView tv = sender as StateTreeView;
            int _size; string _temp;
            CustomTreeNode gchild;
            if (!String.IsNullOrEmpty(lblSize.Text))
            {
                _size = 0;
                _temp = lblSize.Text.Split(' ')[0];
                int.TryParse(_temp, out _size);
                gchild = (CustomTreeNode)e.Node;
                if ((tv.GetChecked(gchild) == StateTreeView.CheckState.Checked)||(tv.GetChecked(gchild) == StateTreeView.CheckState.DisabledChecked))
                {
                    _size += (int)(gchild.Size / 1000);
                }
                else
                {
                    // A total already at 0 is not lowered.
                    if (_size > 0) _size -= (int)(gchild.Size / 1000);
                }
                lblSize.Text = _size.ToString() + " KB";
            }
            else
            {
                // An empty label parses to 0, so on this path only a tick adds and an untick
                // writes "0 KB".
                _size = 0;
                _temp = lblSize.Text.Split(' ')[0];
                int.TryParse(_temp, out _size);
                gchild = (CustomTreeNode)e.Node;
                if ((tv.GetChecked(gchild) == StateTreeView.CheckState.Checked) || (tv.GetChecked(gchild) == StateTreeView.CheckState.DisabledChecked))
                {
                    _size += (int)(gchild.Size / 1000);
                }
                lblSize.Text = _size.ToString() + " KB";
            }
        }

        /// <summary>
        /// Attached to lblSize's Click in the designer code and has an empty body.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {

        }
    } 
}
