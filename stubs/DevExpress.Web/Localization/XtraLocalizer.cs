// Stand-in for the DevExpress localizer base (DevExpress.Utils.Localization), written from the
// suite's callers (040 GridLocalizer, EditorsLocalizer, PivotLocalizer). A localizer holds one
// text per string id; the active provider decides which localizer the controls ask.
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.Utils.Localization.Internal;

namespace DevExpress.Utils.Localization
{
    public abstract class XtraLocalizer<T> where T : struct
    {
        private static ActiveLocalizerProvider<T> provider;
        private readonly Dictionary<T, string> strings = new Dictionary<T, string>();

        protected XtraLocalizer()
        {
            foreach (T id in Enum.GetValues(typeof(T)))
            {
                strings[id] = DefaultText(id.ToString());
            }
        }

        /// <summary>The text for an id; derived localizers override it for the ids they replace.</summary>
        public virtual string GetLocalizedString(T id)
        {
            string text;
            return strings.TryGetValue(id, out text) ? text : id.ToString();
        }

        public static void SetActiveLocalizerProvider(ActiveLocalizerProvider<T> value)
        {
            provider = value;
        }

        /// <summary>The localizer the controls ask, or null while none is set.</summary>
        public static XtraLocalizer<T> Active
        {
            get { return provider == null ? null : provider.GetActiveLocalizer(); }
            set { provider = new DefaultActiveLocalizerProvider<T>(value); }
        }

        /// <summary>"AutoFilterBeginsWith" gives "Begins with", "Alt_Collapse" gives "Collapse".</summary>
        private static string DefaultText(string name)
        {
            foreach (var prefix in new[] { "Alt_", "AutoFilter", "FilterControl_", "HeaderFilter", "Command" })
            {
                if (name.StartsWith(prefix, StringComparison.Ordinal) && name.Length > prefix.Length)
                {
                    name = name.Substring(prefix.Length);
                    break;
                }
            }
            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    text.Append(' ');
                    continue;
                }
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) && name[i - 1] != '_')
                {
                    text.Append(' ');
                    c = char.ToLowerInvariant(c);
                }
                text.Append(c);
            }
            return text.ToString();
        }
    }
}

namespace DevExpress.Utils.Localization.Internal
{
    public abstract class ActiveLocalizerProvider<T> where T : struct
    {
        public abstract XtraLocalizer<T> GetActiveLocalizer();
    }

    /// <summary>Always answers the one localizer it was given.</summary>
    public class DefaultActiveLocalizerProvider<T> : ActiveLocalizerProvider<T> where T : struct
    {
        private readonly XtraLocalizer<T> localizer;

        public DefaultActiveLocalizerProvider(XtraLocalizer<T> defaultLocalizer)
        {
            localizer = defaultLocalizer;
        }

        public override XtraLocalizer<T> GetActiveLocalizer()
        {
            return localizer;
        }
    }
}
