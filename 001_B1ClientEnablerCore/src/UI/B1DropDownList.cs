using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;

namespace B1ClientEnabler.Core.UI
{
	/// <summary>
	/// The B1DropDownList Control.
	/// </summary>
	[DefaultProperty("Text"), 
		ToolboxData("<{0}:B1DropDownList runat=server></{0}:B1DropDownList>")]
    public class B1DropDownList : DropDownList, IB1WebControl, IPostBackDataHandler
	{
        /// <summary>
        /// Different ways to render the drop down list.
        /// </summary>
        public enum B1DropDownListType { 
            /// <summary>
            /// Standard new drop down list.
            /// </summary>
            None, 
            /// <summary>
            /// Use B1Enum.
            /// </summary>
            Enum, 
            /// <summary>
            /// Use B1 Choices.
            /// </summary>
            Choices, 
            /// <summary>
            /// Use B1 ValidValues.
            /// </summary>
            ValidValues 
        }

		#region implement IB1WebControl
		private string xPath = string.Empty;
		private string dataSourceID = string.Empty;
		private string codeSetURI = string.Empty;
		private string choicesURI = string.Empty;

		B1DropDownListType listMode;
		private int renderOrder = -1;

		private string xmlDataSourceID = string.Empty;
		private string userControlID = string.Empty;

		B1DataSource textData;
		private ClientUOW uow;

		private string displayColumn = string.Empty;
		private string valColumn = string.Empty;

        /// <summary>
        /// Use B1Cache or not for the respective lookup.
        /// </summary>
		public bool UseB1Cache { get ; set ; }

        /// <summary>
        /// Choices & codes sets have value-codes.
        /// </summary>
		public string ValueColumn {
			get {
				return valColumn;
			}
			set {
				valColumn = value;
			}
		}

        /// <summary>
        /// Choices & codes sets have display-codes.
        /// </summary>
		public string DisplayColumn {
			get {
				return displayColumn;
			}
			set {
				displayColumn = value;
			}
		}

        /// <summary>
        /// Controls the rendering of the listbox.
        /// </summary>
		public B1DropDownListType ListMode {
			get {
				return listMode;
			}
			set {
				listMode = value;
			}
		}

		/// <summary>
		/// Throws when no UOW manager is registered.
		/// </summary>
		ClientUOW GetUOW() {
            if (B1ClientRegistry.UOWManager != null)
			    uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            else {
                throw new B1ClientEnablerException("Required UOW Manager has not " +
                    "been set in B1ClientRegistery.");
            }
			return uow;
		}
		#endregion

		/// <summary>
		/// Constructor for a UI element for a DropDownList based on enablerLink or codeSet lookups.
		/// </summary>
		public B1DropDownList() {		
		}


		private void UpdateXMLDataSource() {
            // Writes the selected value back to this control's row in the datasource XML; nothing
            // happens without an XPath.
            if (xPath.Length > 0 && SelectedValue != null) {
                textData = B1ControlUtility.GetB1DataSourceFromControl(this.Page, userControlID, XMLDataSourceID);
                if (textData != null) {
                    // The row comes from the datasource's registration order, which was kept in
                    // ViewState by an earlier prerender.
                    renderOrder = textData.GetRow(this);
                    textData.UpdateXMLNodeValue(xPath, this.SelectedValue, renderOrder);
                }
            }
        }

		/// <summary>
		/// Override the prerender method to register the B1Drop down list as a data-bound control to a 
		/// specific variable on a specific XPath.  Render the values after #1 binds the select clause,
		/// then #2 binds a specific value.
		/// </summary>
		/// <param name="e">
		/// Any parameters.
		/// </param>
		protected override void OnPreRender(System.EventArgs e) {
			// Without an XPath or a choices URI the control neither registers nor binds.
			if (xPath.Length == 0 && choicesURI.Length == 0) {
				return;
			}
			textData = B1ControlUtility.GetB1DataSourceFromControl(this.Page, userControlID, XMLDataSourceID);
			if (textData != null) {
				// Registration must come before GetRow, which throws for an unregistered XPath and
				// type pair.
				textData.RegisterControl(this);
			}
			if (textData != null) {
				// Reading Data can restore the XML from session; empty XML leaves the list as it
				// is.
				if (textData.Data.Length > 0) {
					renderOrder = textData.GetRow(this);
					uow = GetUOW();
					switch (listMode) {
                        
					case B1DropDownListType.Choices:
						// A choices URI set on the control wins; otherwise it is read from the
						// b1Link:choices attribute of this row's node.
						if (choicesURI.Length == 0) {
                            choicesURI = textData.ReadXMLNodeValue(
								XPath + B1DataSource.CHOICES_XPATH, 
								renderOrder);
                        }
						if (choicesURI.Length > 0) {
							uow = GetUOW();
							// The choices URI must return QueryData, or the cast throws.
							QueryData queryData = 
                                (QueryData) uow.GetB1Data(choicesURI, this.UseB1Cache);
							
                        if (queryData.Status == B1Status.OK) {
								// Items take their value from "key" and their text from "value".
								this.DataSource = queryData.ReturnCodeList(this.valColumn, this.displayColumn);
								this.DataTextField = "value";
								this.DataValueField = "key";
								this.DataBind();
								//now set the value
								//try to match on the code first
								if (XPath.Length > 0) {
									ListItem li = null;
									string existingValueOnNode = textData.ReadXMLNodeValue(
										XPath, 
										renderOrder);
									// The node's current value is preselected only when it equals
									// an item value; otherwise the list keeps its default
									// selection.
									if (existingValueOnNode.Length > 0) {
										li = this.Items.FindByValue(existingValueOnNode);
									}
									if (li != null) {
										li.Selected = true;
									}
								}
							} else {
								throw new B1ClientEnablerException(queryData.ErrorXML);
							}
						}
						break;

					case B1DropDownListType.ValidValues:
						// As with choices, a set CodeSetURI wins over the b1Link:codeSet
						// attribute, and the URI must return CodeSetData or the cast throws.
						if (codeSetURI.Length == 0)
                        codeSetURI = textData.ReadXMLNodeValue(
							XPath+B1DataSource.CODESET_XPATH, 
							renderOrder);
						if (codeSetURI.Length > 0) {
							CodeSetData codeSetVar = (CodeSetData) uow.GetB1Data(codeSetURI, this.UseB1Cache);
							if (codeSetVar.Status == B1Status.OK) {
								this.DataSource = codeSetVar.ReturnCodeList();
								this.DataTextField = "value";
								this.DataValueField = "key";
								this.DataBind();
								//now set the value
								ListItem li = null;
								string existingValueOnNode = textData.ReadXMLNodeValue(
									XPath, renderOrder);
								if (existingValueOnNode.Length > 0) {
									li = this.Items.FindByValue(existingValueOnNode);
								}
								if (li != null) {
									li.Selected = true;
								}
							} else {
								throw new B1ClientEnablerException(codeSetVar.ErrorXML);
							}
						}
						break;

                    // In None mode no lookup runs, so items must already be in the list for the
                    // node value to select one.
                    case B1DropDownListType.None:
                        ListItem myListItem = null;
                        string existingValueOnNode2 = textData.ReadXMLNodeValue(
                            XPath, renderOrder);
                        if (existingValueOnNode2.Length > 0) {
                            myListItem = this.Items.FindByValue(existingValueOnNode2);
                        }
                        if (myListItem != null) {
                            myListItem.Selected = true;
                        }
                        break;
                        
                        
					}
				}
			}

			base.OnPreRender(e);
		}


		/// <summary>
		/// Override the PostBack register to fire off the XML update event
		/// </summary>
		/// <param name="postDataKey">
		/// The postDataKey.
		/// </param>
		/// <param name="values">
		/// The values.
		/// </param>
		/// <returns>
		/// A boolean value.
		/// </returns>
		protected override bool LoadPostData(string postDataKey, NameValueCollection values) {
			string presentValue = Text;
			string postedValue = values[postDataKey];
			// Only a changed value updates the XML, and returning true lets the change event fire.
			if (! presentValue.Equals(postedValue))
			{
				Text = postedValue;
				this.UpdateXMLDataSource();
				return true;
			} else { 
				return false;
			}
		}

		#region properties
        /// <summary>
        /// ID of the user control.  In some cases, you need another namespace.
        /// </summary>
		public string UserControlID {
			get {
				return userControlID;
			}
			set {
				userControlID = value;
			}
		}

        /// <summary>
        /// ID of the datasource control somewhere within the control's context.
        /// </summary>
		public string XMLDataSourceID {
			get {
				return xmlDataSourceID;
			}
			set {
				xmlDataSourceID = value;
			}
		}

        /// <summary>
        /// URI to a resource to perform a query.  The DropDownList will 
        /// be automatically populated with the results (in lieu of a regular HTML select statement).
        /// </summary>
		public string DisplayURI {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
			set {
				throw new Exception("The method or operation is not implemented.");
			}
		}

        /// <summary>
        /// Not relevant for this control.
        /// </summary>
		public string EditURI {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
			set {
				throw new Exception("The method or operation is not implemented.");
			}
		}

        /// <summary>
        /// URI to the Code Set responsible for populating this drop-down list.
        /// </summary>
		public string CodeSetURI {
			get {
				return codeSetURI;
			}
			set {
				codeSetURI = value;
			}
		}

        /// <summary>
        /// XPath to the target XML element in the rendered XML.
        /// </summary>
		public string XPath {
			get {
				return xPath;
			}
			set {
				xPath = value;
			}
		}

        /// <summary>
        /// Not relevant for this control.
        /// </summary>
		public B1Cache CacheType {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
			set {
				throw new Exception("The method or operation is not implemented.");
			}
		}
			
        /// <summary>
        /// Not relevant for this control.
        /// </summary>
		public int CacheDuration {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
			set {
				throw new Exception("The method or operation is not implemented.");
			}
		}

        /// <summary>
        /// Not relevant for this control.
        /// </summary>
		public B1Data B1Data {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
			set {
				throw new Exception("The method or operation is not implemented.");
			}
		}

        /// <summary>
        /// Not relevant for this control.
        /// </summary>
		public string UniqueXPath {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
			set {
				throw new Exception("The method or operation is not implemented.");
			}
		}
        

        /// <summary>
        /// Standard row order parameter.
        /// </summary>
		public int RenderOrder {
			get {
				return renderOrder;
			}
			set {
				renderOrder = value;
			}
		}

        /// <summary>
        /// URI to the Choices Q & A pair (a choice list).
        /// </summary>
		public string ChoicesURI {
			get {
				return choicesURI;
			}
			set {
				choicesURI = value;
			}
		}
		#endregion
	}
}
