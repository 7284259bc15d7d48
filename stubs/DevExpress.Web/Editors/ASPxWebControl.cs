// Stand-in for the DevExpress ASP.NET control base, written from the suite's callers (040, 041,
// 002): client instance names, client visibility, and callbacks. A client-side PerformCallback(p)
// reaches the server either as an ASP.NET callback or as a postback with the argument "CB:p";
// both raise the control's own callback handling.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public delegate void CallbackEventHandlerBase(object sender, CallbackEventArgsBase e);

    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; }
    }

    public abstract class ASPxWebControl : WebControl, ICallbackEventHandler, IPostBackEventHandler
    {
        internal const string CallbackPrefix = "CB:";
        private string callbackResult;

        protected ASPxWebControl() : base(HtmlTextWriterTag.Div)
        {
            ClientVisible = true;
        }

        protected ASPxWebControl(HtmlTextWriterTag tag) : base(tag)
        {
            ClientVisible = true;
        }

        /// <summary>The name of the control's client object (window[name]).</summary>
        public string ClientInstanceName { get; set; }

        /// <summary>False renders the control hidden (display:none) but present on the page.</summary>
        public bool ClientVisible
        {
            get { return (bool)(ViewState["ClientVisible"] ?? true); }
            set { ViewState["ClientVisible"] = value; }
        }

        public string Theme { get; set; }

        /// <summary>True while this request is a callback (or a callback postback) sent to this control.</summary>
        public bool IsCallback
        {
            get
            {
                if (Page == null || Page.Request == null)
                {
                    return false;
                }
                if (Page.IsCallback)
                {
                    return Page.Request.Params["__CALLBACKID"] == UniqueID;
                }
                return Page.Request.Form["__EVENTTARGET"] == UniqueID
                    && (Page.Request.Form["__EVENTARGUMENT"] ?? string.Empty).StartsWith(CallbackPrefix, StringComparison.Ordinal);
            }
        }

        /// <summary>Handles a client callback; the default does nothing.</summary>
        protected virtual void RaiseCallback(string parameter)
        {
        }

        /// <summary>Handles a postback argument other than a callback; the default does nothing.</summary>
        protected virtual void RaisePostBack(string argument)
        {
        }

        /// <summary>Takes the client state a callback carries (see LoadClientState); the default keeps none.</summary>
        protected virtual void LoadClientState(string state)
        {
        }

        /// <summary>
        /// One request from the client: "CB:p" is a PerformCallback(p), anything else a control
        /// action. A first line "S:state" brings the state the page shows now.
        /// </summary>
        private void HandleClientRequest(string argument)
        {
            argument = argument ?? string.Empty;
            if (argument.StartsWith("S:", StringComparison.Ordinal))
            {
                int end = argument.IndexOf('\n');
                LoadClientState(HttpUtility.UrlDecode(end < 0 ? argument.Substring(2) : argument.Substring(2, end - 2)));
                argument = end < 0 ? string.Empty : argument.Substring(end + 1);
            }
            if (argument.StartsWith(CallbackPrefix, StringComparison.Ordinal))
            {
                RaiseCallback(argument.Substring(CallbackPrefix.Length));
            }
            else
            {
                RaisePostBack(argument);
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            HandleClientRequest(eventArgument);
        }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            HandleClientRequest(eventArgument);
            using (var text = new System.IO.StringWriter())
            {
                RenderControl(new HtmlTextWriter(text));
                callbackResult = text.ToString();
            }
        }

        string ICallbackEventHandler.GetCallbackResult()
        {
            return callbackResult;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                // Makes sure __doPostBack exists for the client object below.
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
                Page.ClientScript.GetCallbackEventReference(this, "''", "null", "null");
                Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxWebControl), "ASPxStub", ClientScript, true);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!ClientVisible)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!string.IsNullOrEmpty(ClientInstanceName))
            {
                writer.Write("<script type=\"text/javascript\">window['{0}']=ASPxStub('{1}','{2}');</script>",
                    ClientInstanceName.Replace("'", ""), ClientID, UniqueID);
            }
        }

        /// <summary>
        /// The client object: Show/Hide/SetVisible, Get/SetValue, and PerformCallback(p), which sends
        /// the control's state field (name "UniqueID$State") with the request and puts the answer in
        /// place of the control.
        /// </summary>
        private const string ClientScript =
            "function ASPxRequest(id,uid,a){var s=document.getElementsByName(uid+'$State')[0];" +
            "if(s)a='S:'+encodeURIComponent(s.value)+'\\n'+a;" +
            "if(window.WebForm_DoCallback){WebForm_DoCallback(uid,a,function(r){var e=document.getElementById(id);if(e)e.outerHTML=r;},null,null,true);}" +
            "else{__doPostBack(uid,a);}}" +
            "function ASPxStub(id,uid){return{" +
            "GetMainElement:function(){return document.getElementById(id);}," +
            "Show:function(){this.SetVisible(true);},Hide:function(){this.SetVisible(false);}," +
            "SetVisible:function(v){var e=this.GetMainElement();if(e)e.style.display=v?'':'none';}," +
            "GetVisible:function(){var e=this.GetMainElement();return !!e&&e.style.display!='none';}," +
            "GetValue:function(){var e=document.getElementsByName(uid)[0];return e?e.value:null;}," +
            "SetValue:function(v){var e=document.getElementsByName(uid)[0];if(e)e.value=v;}," +
            "GetText:function(){return this.GetValue();},SetText:function(v){this.SetValue(v);}," +
            "PerformCallback:function(p){ASPxRequest(id,uid,'CB:'+(p==null?'':p));}};}";
    }
}
