/*
 * Link button that, during data binding, reads link attributes for its row from the B1 data source
 * named by XMLDataSourceID. It appends the chosen link to PostBackUrl as the URL-encoded b1datauri
 * query parameter. ButtonMode chooses between the edit link and the display link, and the code set
 * attribute is read in either mode. All of this happens in OnDataBinding, so PostBackUrl changes
 * only when DataBind reaches the control, for example through the page or a containing data
 * control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// LinkButton specialization for use in Edit and Display context
    /// </summary>
    public class B1LinkButton : LinkButton, IB1WebControl
    {
        /// <summary>
        /// Edit is 0, so a button whose ButtonMode is never set reads the edit link.
        /// </summary>
        public enum B1LinkButtonType
        {
            Edit = 0,
            Display
        }

        private string xPath = string.Empty;
        private string xmlDataSourceID = string.Empty;
        private int renderOrder = -1;
        private string editURI = string.Empty;
        private string displayURI = string.Empty;
        private string codeSetURI = string.Empty;
        private string choicesURI = string.Empty;
        private string userControlID = string.Empty;

        private B1LinkButtonType buttonMode;

        /// <summary>
        /// Must be set before data binding to take effect, because the link is chosen only inside
        /// OnDataBinding.
        /// </summary>
        public B1LinkButtonType ButtonMode
        {
            get { return buttonMode; }
            set { buttonMode = value; }

        }
        /// <summary>
        /// Holds the data source from the last binding, and stays null until OnDataBinding runs
        /// with an XPath.
        /// </summary>
        private B1DataSource textData;
        /// <summary>
        /// Bind control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataBinding(EventArgs e)
        {

            // With no XPath there is no lookup, no registration and no change to PostBackUrl.
            if (xPath.Length > 0 )
            {
                // Throws B1ClientEnablerException when the page has no data source with this
                // XMLDataSourceID.
                textData = B1ControlUtility.GetB1DataSourceFromControl(this.Page,this.UserControlID,this.xmlDataSourceID);
                if (textData != null)
                {
                    textData.RegisterControl(this);
                }
                // Determine control properties

                if (textData != null && textData.Data.Length > 0)
                {


                    // Every attribute read below uses this row index, which stays -1 when the data
                    // is empty.
                    renderOrder = textData.GetRow(this);  // Find current row
                    // Stored in CodeSetURI in both modes, and plays no part in PostBackUrl.
                    codeSetURI = textData.ReadXMLNodeValue(xPath + "/@b1Link:codeSet", renderOrder);
                    string buttonUri = string.Empty;
                    if (buttonMode == B1LinkButtonType.Edit)
                    {
                        editURI = textData.ReadXMLNodeValue(xPath + "/@b1Link:editLink", renderOrder);
                        // Only the edit link is stored in this mode, so DisplayURI keeps its
                        // earlier value.
                        buttonUri = HttpUtility.UrlEncode(editURI);

                    }
                    else
                    {
                        displayURI = textData.ReadXMLNodeValue(xPath + "/@b1Link:displayLink", renderOrder);
                        buttonUri = HttpUtility.UrlEncode(displayURI);
                    }
                    // The parameter is appended even when the link read is empty, giving
                    // b1datauri= with no value. A URL that already has b1datauri is left as it is.
                    if (PostBackUrl.IndexOf("b1datauri") < 0)
                    {
                        // Uses ? for a URL without a query string and & otherwise, the same
                        // separator choice as B1ImageButton.
                        if (PostBackUrl.IndexOf("?") >= 0)
                        {
                            PostBackUrl = PostBackUrl + "&b1datauri=" + buttonUri;
                        }
                        else
                        {
                            PostBackUrl = PostBackUrl + "?b1datauri=" + buttonUri;
                        }
                    }
                }
            }
            // The base call raises the DataBinding event after the URL is set, so handlers see the
            // updated PostBackUrl.
            base.OnDataBinding(e);
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        #region IB1WebControl Members

        public string UserControlID
        {
            get
            {

                return userControlID;
            }
            set
            {
                userControlID = value;
            }
        }
        public string XMLDataSourceID
        {
            get
            {
                return xmlDataSourceID;
            }
            set
            {
                xmlDataSourceID = value;
            }
        }

        public string XPath
        {
            get
            {
                return xPath;
            }
            set
            {
                xPath = value;
            }
        }

        public B1Cache CacheType
        {
            get
            {

                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public int CacheDuration
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");

            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public B1Data B1Data
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string UniqueXPath
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion

        #region IB1WebControl Members


        /// <summary>
        /// Overwritten on each data binding that has an XPath and non-empty data.
        /// </summary>
        public int RenderOrder
        {
            get {
                return renderOrder;
            }
            set {
                renderOrder = value;
            }
        }

        #endregion

        #region IB1WebControl Members

        /// <summary>
        /// Gets or sets the choices URI.
        /// </summary>
        /// <value>The choices URI.</value>
        public string ChoicesURI
        {
            get { return choicesURI; }
            set { choicesURI = value; }
        }

        /// <summary>
        /// Gets or sets the code set URI.
        /// </summary>
        /// <value>The code set URI.</value>
        public string CodeSetURI
        {
            get { return codeSetURI; }
            set { codeSetURI = value; }
        }

        /// <summary>
        /// Gets or sets the display URI.
        /// </summary>
        /// <value>The display URI.</value>
        public string DisplayURI
        {
            get { return displayURI; }
            set { displayURI = value; }
        }

        /// <summary>
        /// Gets or sets the edit URI.
        /// </summary>
        /// <value>The edit URI.</value>
        public string EditURI
        {
            get { return editURI; }
            set { editURI = value; }
        }
        #endregion
    }
}
