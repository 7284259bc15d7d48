// Stand-in for the DevExpress ASP.NET editors (ASPxTextBox, ASPxMemo, ASPxLabel, ASPxCheckBox,
// ASPxButton, ASPxDateEdit, ASPxDropDownEdit), written from the suite's callers (040, 002). Each
// renders a plain HTML input and reads its posted value back.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>An editor whose value is posted back under its UniqueID.</summary>
    public abstract class ASPxEditBase : ASPxWebControl, IPostBackDataHandler
    {
        protected ASPxEditBase(HtmlTextWriterTag tag) : base(tag)
        {
        }

        public virtual string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public event EventHandler ValueChanged;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        /// <summary>Takes the posted text; true when it changed.</summary>
        protected virtual bool LoadPosted(string posted)
        {
            if (posted == null || posted == Text)
            {
                return false;
            }
            Text = posted;
            return true;
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return Enabled && LoadPosted(postCollection[postDataKey]);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnValueChanged();
        }

        /// <summary>Raised after the posted data is loaded, when the value changed.</summary>
        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (TagKey == HtmlTextWriterTag.Input || TagKey == HtmlTextWriterTag.Textarea)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            }
            base.AddAttributesToRender(writer);
        }
    }

    public class ASPxTextBox : ASPxEditBase
    {
        public ASPxTextBox() : base(HtmlTextWriterTag.Input)
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            base.AddAttributesToRender(writer);
        }
    }

    public class ASPxMemo : ASPxEditBase
    {
        public ASPxMemo() : base(HtmlTextWriterTag.Textarea)
        {
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text);
        }
    }

    public class ASPxLabel : ASPxWebControl
    {
        public ASPxLabel() : base(HtmlTextWriterTag.Span)
        {
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(HttpUtility.HtmlEncode(Text));
        }
    }

    public class ASPxCheckBox : ASPxEditBase
    {
        public ASPxCheckBox() : base(HtmlTextWriterTag.Span)
        {
        }

        public bool Checked
        {
            get { return (bool)(ViewState["Checked"] ?? false); }
            set { ViewState["Checked"] = value; }
        }

        public event EventHandler CheckedChanged;

        protected override bool LoadPosted(string posted)
        {
            // An unticked box posts nothing, so the hidden marker field tells that it was on the page.
            if (Page.Request.Form[UniqueID + "$S"] == null)
            {
                return false;
            }
            bool value = posted != null;
            if (value == Checked)
            {
                return false;
            }
            Checked = value;
            return true;
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
            if (!ClientVisible)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"{0}$S\" value=\"1\" />", UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            if (Checked)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            }
            if (!Enabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (!string.IsNullOrEmpty(Text))
            {
                writer.Write("<label for=\"{0}_I\">{1}</label>", ClientID, HttpUtility.HtmlEncode(Text));
            }
        }
    }

    public class ASPxButton : ASPxWebControl
    {
        public ASPxButton() : base(HtmlTextWriterTag.Input)
        {
        }

        public string Text { get; set; }

        public event EventHandler Click;

        protected override void RaisePostBack(string argument)
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text ?? string.Empty);
            if (Page != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(this, "click") + ";return false;");
            }
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>A date box: Text is what the box shows, Date the value read from it.</summary>
    public class ASPxDateEdit : ASPxEditBase
    {
        public ASPxDateEdit() : base(HtmlTextWriterTag.Input)
        {
        }

        public bool UseMaskBehavior { get; set; }

        public DateTime MinDate { get; set; } = DateTime.MinValue;

        public DateTime Date
        {
            get
            {
                DateTime date;
                return DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date : MinDate;
            }
            set { Text = value == MinDate || value == DateTime.MinValue ? string.Empty : value.ToString("d", CultureInfo.CurrentCulture); }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>A text box with a drop-down window whose template is built into the control.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxDropDownEdit : ASPxEditBase, INamingContainer
    {
        private Control window;

        public ASPxDropDownEdit() : base(HtmlTextWriterTag.Div)
        {
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        public ITemplate DropDownWindowTemplate { get; set; }

        protected override void OnInit(EventArgs e)
        {
            EnsureChildControls();
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            if (window == null && DropDownWindowTemplate != null)
            {
                window = new Control();
                DropDownWindowTemplate.InstantiateIn(window);
                Controls.Add(window);
            }
        }

        public override Control FindControl(string id)
        {
            EnsureChildControls();
            return base.FindControl(id);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"text\" readonly=\"readonly\" name=\"{0}\" value=\"{1}\" />", UniqueID, HttpUtility.HtmlAttributeEncode(Text));
            writer.Write("<div class=\"dxdd-window\">");
            base.RenderContents(writer);
            writer.Write("</div>");
        }
    }
}
