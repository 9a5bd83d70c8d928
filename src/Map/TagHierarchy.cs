using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Eclipse_Developer.Helpers;

namespace Eclipse_Developer.Map
{
    /// <summary>
    /// The map's tags as a folder tree: each part of a tag name before a '\' is a folder node, and
    /// each tag is a leaf labelled "name.class" whose Tag holds its ident. Tags keep index order.
    /// </summary>
    public class TagHierarchy : List<TreeNode>
    {
        public TagHierarchy(HaloMap map)
        {
            foreach (HaloMap.IndexItem item in map.Index_Items)
            {
                string[] folders = item.Name.Split('\\');
                TreeNode parent = null;
                for (int i = 0; i < folders.Length - 1; i++)
                {
                    TreeNode folder = null;
                    foreach (TreeNode node in parent == null ? this : parent.Nodes.Cast<TreeNode>())
                        if (node.Tag == null && node.Text == folders[i])
                            folder = node;
                    if (folder == null)
                        folder = AddNode(parent, new TreeNode(folders[i]));
                    parent = folder;
                }
                TreeNode leaf = new TreeNode(TagNameTransformer.ObtainShortNameAndClass(item));
                leaf.Tag = item.Ident;
                AddNode(parent, leaf);
            }
        }

        private TreeNode AddNode(TreeNode parent, TreeNode node)
        {
            if (parent == null)
                Add(node);
            else
                parent.Nodes.Add(node);
            return node;
        }
    }
}
