/*
 * Holds a menu as a tree of TreeNode<IMenuItem> under a hidden root whose children are the
 * top-level entries. Every public lookup finds an entry by its Code through FlattenNodes, a
 * pre-order walk that leaves out the root. Each method that changes the tree (add, delete, update
 * or a move) then calls NormalizeTree, which rewrites every item's Parent and PreviousSibling
 * codes from its actual position. The tree shape is therefore what counts, and those two string
 * fields only mirror it. The move methods let the node's parent do the move and return the Moves
 * flags allowed at the node's new position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace welnoTra.BLL.Objects.DOL.Menu
{
    public class Menu : IMenu
    {
        /// <summary>
        /// The root is never rendered or returned by FlattenNodes. Only its descendants are menu
        /// entries.
        /// </summary>
        private readonly TreeNode<IMenuItem> _root;
        public Menu(TreeNode<IMenuItem> root)
        {
            _root = root;
        }
        public List<TreeNode<IMenuItem>> Parents()
        {
            return _root.Children.ToList();
        }

        public Moves GetValidMoves(string code)
        {
            // The code must match an existing entry. An unknown code gives null here, and the null
            // is then dereferenced in CanMoveUp, which throws NullReferenceException.
            var node = FlattenNodes().Where(x => x.Value.Code == code).FirstOrDefault();
            return ValidMoves(node);
        }

        private Moves ValidMoves(TreeNode<IMenuItem> node)
        {
            // Each check returns either its own flag or Moves.NO, and OR-ing them builds the set
            // of allowed directions. For example, a middle child that is nested below the top
            // level gets UP, DOWN, LEFT and RIGHT.
            return  CanMoveUp(node) | CanMoveDown(node) | CanMoveLeft(node) | CanMoveRight(node);
        }

        private Moves CanMoveUp(TreeNode<IMenuItem> node)
        {
            var index = node.Parent.Children.IndexOf(node);
            // A node can move up only if a sibling comes before it. With children [A, B, C], B at
            // index 1 may move up but A at index 0 may not.
            return index > 0 ? Moves.UP : Moves.NO;
        }

        private Moves CanMoveDown(TreeNode<IMenuItem> node)
        {
            var index = node.Parent.Children.IndexOf(node);
            // The last index is Count-1, so with [A, B, C] the node C at index 2 gets NO.
            return index < node.Parent.Children.Count-1 ? Moves.DOWN: Moves.NO;
        }

        private Moves CanMoveLeft(TreeNode<IMenuItem> node)
        {
            // Moving left promotes the node to its grandparent's level. Top-level entries, whose
            // parent is the root, cannot move left.
            return !node.Parent.Equals(_root) && node.Parent != null ? Moves.LEFT : Moves.NO;
        }

        private Moves CanMoveRight(TreeNode<IMenuItem> node)
        {
            var index = node.Parent.Children.IndexOf(node);
            // Moving right makes the node a child of the sibling before it, so a previous sibling
            // must exist (index > 0). The upper bound holds for any index that IndexOf finds.
            return index > 0 && index < node.Parent.Children.Count ? Moves.RIGHT : Moves.NO;
        }

        public void DeleteEntry(TreeNode<IMenuItem> toRemove)
        {
            var parent = toRemove.Parent;
            parent.Remove(toRemove);

            // Renumbers the sibling links, so the entry after the removed one now records the
            // removed entry's former previous sibling, or an empty string.
            NormalizeTree();

        }

        public TreeNode<IMenuItem> DeleteEntry(string nodeId)
        {
            // An unknown nodeId gives null, and reading toRemove.Parent on the next line then
            // throws. The removed node is returned so the caller still holds it after it leaves
            // the tree.
            var toRemove = FlattenNodes().Where(x => x.Value.Code == nodeId).FirstOrDefault();
            var parent = toRemove.Parent;
            parent.Remove(toRemove);

            NormalizeTree();
            return toRemove; 
        }

        public TreeNode<IMenuItem> AddEntry(TreeNode<IMenuItem> parent, IMenuItem newItem)
        {
            var newNode = parent.AddChild(newItem);
            NormalizeTree();
            return newNode;
        }

        public TreeNode<IMenuItem> AddEntry(string parentId, IMenuItem newItem)
        {
            var parent = FlattenNodes().Where(item => item.Value.Code == parentId).FirstOrDefault();
            // A parentId that matches no entry, including null, places the new item at the top
            // level under the root.
            if (parent == null){
                parent = _root;
            }
            var newNode = parent.AddChild(newItem);
            NormalizeTree();
            return newNode;
        }

        /*
         * updates the menu and returns a reference to the updated node
         * 
         */

        public TreeNode<IMenuItem> UpdateEntry(string nodeIDToUpdate, IMenuItem menuItem)
        {
            // Only the display and link fields are copied. Code, Name, Type and LinkedEntry stay
            // as they were. Because NormalizeTree runs afterwards, the copied Parent and
            // PreviousSibling values are overwritten from the node's real position, so this method
            // cannot move an entry. When no entry matches, nothing is copied and null is returned.
            var node = FlattenNodes().Where(x => x.Value.Code == nodeIDToUpdate).FirstOrDefault();
            if (node != null)
            {
                node.Value.DisplayName = menuItem.DisplayName;
                node.Value.CssClass = menuItem.CssClass;
                node.Value.Parent = menuItem.Parent;
                node.Value.PreviousSibling = menuItem.PreviousSibling;
                node.Value.Icon = menuItem.Icon;
                node.Value.Active = menuItem.Active;
            }
            NormalizeTree();
            return node;
        }

        public IMenuItem GetEntry(string nodeId)
        {
            
            // The code must exist. When nothing matches, reading .Value on the null result throws
            // instead of returning null.
            return FlattenNodes().Where(x => x.Value.Code == nodeId).FirstOrDefault().Value;
        }

        public int GetEntryDepth(string nodeId)
        {
            // Like GetEntry, this throws for an unknown code. The depth comes from
            // TreeNode.Depth().
            return FlattenNodes().Where(x => x.Value.Code == nodeId).FirstOrDefault().Depth();
        }

        public Moves MoveUp(string code)
        {
            var node = FlattenNodes().Where(x => x.Value.Code == code).FirstOrDefault();
            return MoveUp(node);
        }

        public Moves MoveUp(TreeNode<IMenuItem> node)
        {
            // The parent node reorders its own children. The flags are then recomputed so a caller
            // can enable or disable its move controls for the node's new place.
            node.Parent.MoveUp(node);
            NormalizeTree();
            return ValidMoves(node);
        }

        public Moves MoveDown(string code)
        {
            var node = FlattenNodes().Where(x => x.Value.Code == code).FirstOrDefault();
            return MoveDown(node);
        }
        public Moves MoveDown(TreeNode<IMenuItem> node)
        {
            node.Parent.MoveDown(node);
            NormalizeTree();
            return ValidMoves(node);
        }


        public Moves MoveRight(string code)
        {
            var node = FlattenNodes().Where(x => x.Value.Code == code).FirstOrDefault();
            return MoveRight(node);
        }
        public Moves MoveRight(TreeNode<IMenuItem> node)
        {
            // After this call the node may have a new parent, which is the sibling that came
            // before it. ValidMoves reads node.Parent again, so the flags reflect the new level.
            node.Parent.MoveRight(node);
            NormalizeTree();
            return ValidMoves(node);
        }

        public Moves MoveLeft(string code)
        {
            var node = FlattenNodes().Where(x => x.Value.Code == code).FirstOrDefault();
            return MoveLeft(node);
        }

        public Moves MoveLeft(TreeNode<IMenuItem> node)
        {
            // Top-level entries are left where they are. The current flags are still returned, and
            // their LEFT bit is never set.
            if (!node.Parent.Equals(_root))
            {
                node.Parent.MoveLeft(node);
                NormalizeTree();
            }
            return ValidMoves(node);
        }

        private void NormalizeTree()
        {
            //loop menu nodes to set parent and sibling
            Action<TreeNode<IMenuItem>> normalizeTree = UpdateParentSibling;
            // Applies UpdateParentSibling to the nodes reached by TreeNode.Traverse, so every
            // change has to be followed by this pass to keep the stored codes in step.
            _root.Traverse(normalizeTree);
        }

        private void UpdateParentSibling(TreeNode<IMenuItem> node)
        {
            
            //udpate previous sibling
            if (node.PreviousSibling != null)
            {
                // The first child of any parent gets an empty string rather than null, so
                // consumers can tell it is first without a null check.
                node.Value.PreviousSibling = node.PreviousSibling.Value.Code;
            }
            else
            {
                node.Value.PreviousSibling = string.Empty;
            }
            

            // Parent is written only when a parent exists. A top-level entry receives the root
            // item's Code.
            if (node.Parent != null)
            {
                node.Value.Parent = node.Parent.Value.Code;
            }
        }

        public IEnumerable<IMenuItem> Flatten()
        {
            return _root.Flatten();
        }

        /// <summary>
        /// Produces one line per entry, "-&gt;" followed by its DisplayName, with a tab for each
        /// level below the top. For example, Home containing About renders as "-&gt;Home" and then
        /// "\t-&gt;About".
        /// </summary>
        public override string ToString(){
            StringBuilder sb = new StringBuilder();
            return RenderTree(_root, sb, "");
        }

        /// <summary>
        /// All calls append to one shared StringBuilder, so only the outermost call's return value
        /// is used, and the recursive calls' strings are discarded.
        /// </summary>
        private string RenderTree(TreeNode<IMenuItem> node, StringBuilder sb, string indent)
        {
            foreach (var child in node.Children)
            {
                sb.AppendLine(indent + "->" + child.Value.ToString());
                if (child.Children.Count > 0){
                    RenderTree(child, sb, indent + "\t");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Produces the same pre-order listing as an array, with each line formatted by
        /// TreeNode.Indented using the given indent text.
        /// </summary>
        public string[] RenderTree(string indentWith)
        {
            var items = new List<string>();
            return RenderTree(items, indentWith, _root);
        }

        /// <summary>
        /// Returns the entries in pre-order, each parent before its children, without the root.
        /// Every code lookup walks this whole list.
        /// </summary>
        public List<TreeNode<IMenuItem>> FlattenNodes()
        {
            var items = new List<TreeNode<IMenuItem>>();
            return RenderTree(items, _root);
        }

        #region helpers
        private List<TreeNode<IMenuItem>> RenderTree(List<TreeNode<IMenuItem>> items, TreeNode<IMenuItem> node = null)
        {
            // A null node means "start from the root", so the optional argument can be left out.
            if (node == null)
            {
                node = _root;
            }
            foreach (var child in node.Children)
            {
                items.Add(child);
                if (child.Children.Count > 0)
                {
                    RenderTree(items, child);
                }
            }
            return items;
        }
        

        private string[] RenderTree(List<string> items, string indent, TreeNode<IMenuItem> node = null)
        {
            if(node == null)
            {
                node = _root;
            }
            foreach (var child in node.Children)
            {
                items.Add(child.Indented(indent));
                if (child.Children.Count > 0)
                {
                    RenderTree(items, indent, child);
                }
            }
            // The recursive calls also build arrays, but they are thrown away. The shared list
            // holds every line, and only the outermost array is returned.
            return items.ToArray();
        }
        #endregion

    }
}
