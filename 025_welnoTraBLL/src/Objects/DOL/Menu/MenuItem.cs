/*
 * Data for one menu entry, carried as the value of a menu tree node. The constructor gives each
 * new item a Code taken from a fresh GUID, and ToString returns only DisplayName, which is what
 * the menu's text rendering prints.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using log4net;

namespace welnoTra.BLL.Objects.DOL.Menu
{
    public class MenuItem : IMenuItem
    {
        #region properties

        public string Code { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string LinkedEntry { get; set; }
        /// <summary>
        /// Parent and PreviousSibling hold the codes of related entries, and Menu overwrites them
        /// from the tree position after each change.
        /// </summary>
        public string Parent { get; set; }
        public string PreviousSibling { get; set; }
        public string CssClass { get; set; }
        public bool Active { get; set; }
        public string Icon { get; set; }
        public string LinkedName { get; set; }
        public string U_TEMPLATEPROPS {get; set;}
        
        #endregion

        public MenuItem()
        {
            var uniqueID = Guid.NewGuid().ToString();
            // A GUID's standard text is 36 characters, so dropping the last 6 leaves a
            // 30-character code.
            Code = uniqueID.Substring(0, uniqueID.Length - 6);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(DisplayName);
            return sb.ToString();
        }
    }
}
