/*
 * Builds a URI path string through fluent calls, each of which edits Path and returns the same
 * builder, starting from a lone slash.
 */
using System;
using B1WebClientAPI.DOL;

namespace B1WebClientAPI.Utilities.Uri
{
    public class UriPathBuilder
    {
        public UriPathBuilder()
        {
            this.Path = "/";
        }

        public UriPathBuilder AppendFile(string value)
        {
            this.Path = String.Format("{0}{1}", this.Path, value);
            return this;
        }

        public UriPathBuilder AppendFolder(string value, bool trailingSlash = true)
        {
            if (trailingSlash)
            {
                // Example: AppendFolder("a") then AppendFile("b") gives "/a/b". With trailingSlash
                // false the next segment is glued on, giving "/ab".
                this.Path = String.Format("{0}{1}/", this.Path, value);
            }
            else
            {
                this.Path = String.Format("{0}{1}", this.Path, value);
            }
            return this;
        }

        /// <summary>
        /// Appends an action as the lower-case token the enabler compares: Create and FullRecord
        /// are inserts, Retrieve reads for edit, the others go by their own names.
        /// </summary>
        public UriPathBuilder AppendFolder(B1ObjectActionType action, bool trailingSlash = true)
        {
            string token = action == B1ObjectActionType.Create || action == B1ObjectActionType.FullRecord ? "insert"
                : action == B1ObjectActionType.Retrieve ? "edit" : action.ToString().ToLowerInvariant();
            return AppendFolder(token, trailingSlash);
        }

        public UriPathBuilder PrependFolder(string value)
        {
            // Adds a slash before value and relies on Path already starting with one, so
            // PrependFolder("x") on "/a/" gives "/x/a/". No slash is added after value.
            this.Path = String.Format("/{0}{1}", value, this.Path);
            return this;
        }

        public string Path { get; set; }
    }
}
