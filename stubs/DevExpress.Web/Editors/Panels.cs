// Stand-in for the DevExpress ASP.NET containers (ASPxPanel, ASPxRoundPanel, ASPxCallbackPanel,
// ASPxPopupControl and their content controls), written from the suite's callers (040, 041, 002).
// The content controls declared in markup become the container's children.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>Holds markup content; its inner controls are its children.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ContentControl : Control
    {
    }

    public class PanelContent : ContentControl
    {
    }

    public class PopupControlContentControl : ContentControl
    {
    }

    /// <summary>A list of content controls, each added to the owner's children as it is added.</summary>
    public class ContentControlCollection<T> : Collection<T> where T : Control
    {
        private readonly Control owner;

        public ContentControlCollection(Control owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Controls.Add(item);
        }
    }

    public class PanelCollection : ContentControlCollection<PanelContent>
    {
        public PanelCollection(Control owner) : base(owner)
        {
        }
    }

    public class ContentCollection : ContentControlCollection<PopupControlContentControl>
    {
        public ContentCollection(Control owner) : base(owner)
        {
        }
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxPanel : ASPxWebControl
    {
        private readonly PanelCollection panels;

        public ASPxPanel()
        {
            panels = new PanelCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PanelCollection PanelCollection
        {
            get { return panels; }
        }
    }

    public class ASPxRoundPanel : ASPxPanel
    {
        public string HeaderText { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(HeaderText))
            {
                writer.Write("<div class=\"dxrp-header\">{0}</div>", HttpUtility.HtmlEncode(HeaderText));
            }
            base.RenderContents(writer);
        }
    }

    /// <summary>A panel whose content is built again by a client PerformCallback(parameter).</summary>
    public class ASPxCallbackPanel : ASPxPanel
    {
        public event CallbackEventHandlerBase Callback;

        protected override void RaiseCallback(string parameter)
        {
            Callback?.Invoke(this, new CallbackEventArgsBase(parameter));
        }
    }

    /// <summary>A popup window: shown when the page loads if ShowOnPageLoad, else by the client Show().</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxPopupControl : ASPxWebControl
    {
        private readonly ContentCollection contents;

        public ASPxPopupControl()
        {
            contents = new ContentCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContentCollection ContentCollection
        {
            get { return contents; }
        }

        public bool ShowOnPageLoad
        {
            get { return (bool)(ViewState["ShowOnPageLoad"] ?? false); }
            set { ViewState["ShowOnPageLoad"] = value; }
        }

        public string HeaderText { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!ShowOnPageLoad && ClientVisible)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(HeaderText))
            {
                writer.Write("<div class=\"dxpc-header\">{0}</div>", HttpUtility.HtmlEncode(HeaderText));
            }
            base.RenderContents(writer);
        }
    }
}
