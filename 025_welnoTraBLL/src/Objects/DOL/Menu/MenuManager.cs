using System.Collections.Generic;
using System.Linq;

namespace welnoTra.BLL.Objects.DOL.Menu
{
    /// <summary>
    /// Holds one portal menu for the add-on's menu editor: the tree built from the stored entries
    /// and the changes made to it since. The first list is the entries the tree is built from; the
    /// second holds separate copies of the same entries, left as they were loaded, which the
    /// changes are measured against. The tree hangs under a hidden entry coded "root", which the
    /// editor never stores.
    /// </summary>
    public class MenuManager
    {
        private const string ROOT = "root";

        private readonly Dictionary<string, IMenuItem> _loaded;

        public MenuManager(List<IMenuItem> menuItems, List<IMenuItem> loadedItems)
        {
            _loaded = new Dictionary<string, IMenuItem>();
            foreach (var item in loadedItems)
            {
                _loaded[item.Code] = item;
            }

            var root = new TreeNode<IMenuItem>(new MenuItem { Code = ROOT, Name = ROOT });
            var placed = new HashSet<IMenuItem>();
            AddChildren(root, menuItems, placed);

            // Entries whose parent or sibling chain leads nowhere are kept at the top level.
            foreach (var item in menuItems.Where(x => !placed.Contains(x)))
            {
                AddNode(root, item, menuItems, placed);
            }

            Menu = new Menu(root);

            // A stored order that does not match the rebuilt tree shows as changed entries.
            InvalidMenu = Updates().Count > 0;
        }

        public Menu Menu { get; private set; }

        /// <summary>
        /// True when the stored parents and sibling order could not be followed as they stand.
        /// </summary>
        public bool InvalidMenu { get; private set; }

        public bool HasChanges(string code)
        {
            var item = Menu.Flatten().FirstOrDefault(x => x.Code == code);
            IMenuItem loaded;
            return item == null || !_loaded.TryGetValue(code, out loaded) || Differs(item, loaded);
        }

        public List<IMenuItem> Deletes()
        {
            var codes = new HashSet<string>(Menu.Flatten().Select(x => x.Code));
            return _loaded.Values.Where(x => !codes.Contains(x.Code)).ToList();
        }

        /// <summary>
        /// Entries not loaded, the hidden root among them.
        /// </summary>
        public List<IMenuItem> Inserts()
        {
            return Menu.Flatten().Where(x => !_loaded.ContainsKey(x.Code)).ToList();
        }

        public List<IMenuItem> Updates()
        {
            return Menu.Flatten().Where(x => _loaded.ContainsKey(x.Code) && Differs(x, _loaded[x.Code])).ToList();
        }

        /// <summary>
        /// Adds the children of the node in sibling order: the entry with no previous sibling
        /// first, then each entry naming the one before it; entries off the chain follow.
        /// </summary>
        private static void AddChildren(TreeNode<IMenuItem> node, List<IMenuItem> items, HashSet<IMenuItem> placed)
        {
            var code = node.Value.Code;
            var children = items.Where(x => !placed.Contains(x)
                && (x.Parent == code || (code == ROOT && string.IsNullOrEmpty(x.Parent)))).ToList();

            var previous = string.Empty;
            var next = children.FirstOrDefault(x => string.IsNullOrEmpty(x.PreviousSibling));
            while (next != null && !placed.Contains(next))
            {
                AddNode(node, next, items, placed);
                previous = next.Code;
                next = children.FirstOrDefault(x => x.PreviousSibling == previous);
            }

            foreach (var child in children.Where(x => !placed.Contains(x)))
            {
                AddNode(node, child, items, placed);
            }
        }

        private static void AddNode(TreeNode<IMenuItem> parent, IMenuItem item, List<IMenuItem> items, HashSet<IMenuItem> placed)
        {
            placed.Add(item);
            var previous = parent.Children.LastOrDefault();
            var node = parent.AddChild(item);
            item.Parent = parent.Value.Code;
            item.PreviousSibling = previous == null ? string.Empty : previous.Value.Code;
            AddChildren(node, items, placed);
        }

        private static bool Differs(IMenuItem item, IMenuItem loaded)
        {
            // A top-level entry is stored with an empty parent.
            var loadedParent = string.IsNullOrEmpty(loaded.Parent) ? ROOT : loaded.Parent;
            return item.Name != loaded.Name || item.DisplayName != loaded.DisplayName || item.Type != loaded.Type
                || item.LinkedEntry != loaded.LinkedEntry || item.Parent != loadedParent
                || (item.PreviousSibling ?? string.Empty) != (loaded.PreviousSibling ?? string.Empty)
                || item.CssClass != loaded.CssClass || item.Active != loaded.Active || item.Icon != loaded.Icon
                || item.U_TEMPLATEPROPS != loaded.U_TEMPLATEPROPS;
        }
    }
}
