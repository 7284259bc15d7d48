/*
 * Lets an administrator load, edit, insert, update, delete, preview and batch-submit business
 * objects, user-defined tables (UDTs) and user-defined objects (UDOs). Each handler builds a
 * relative URL from CompanyURLFragment plus a resource path and calls EnablerInterfaceUtility to
 * GET or POST it. RadioButtonList1 chooses which of three panels is visible, and that visibility
 * decides both the company list that is read and the branch each handler takes. Replies go to
 * tbXML (the formatted payload) and tbStatus (the raw reply), and lblMessage reports failures. The
 * usual order is to load a record, edit it in tbXML and then post it. The unit-of-work steps need
 * btnNewUOW to fill tbTransactionGUID before UOWRegister is used.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Reflection;
using System.Web.UI.WebControls;
namespace B1ServerWeb
{
	/// <summary>
	/// Displays objects in a similar fashion to SBO Admin Query tool.
	/// </summary>
	public partial class Transaction : BaseAdminPage
	{
		#region Member Variables

		#region B1WebAPI Attempt in C# 2.0

		/// <summary>
		/// A single static logger for the page class; every catch block sends the exception to it
		/// and writes the full status text at Debug level.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		/// <summary>
		/// Holds the out flag from the most recent GetPayLoadFromXmlDocument call. Each handler
		/// reads it only right after the call that set it, within the same request.
		/// </summary>
		private bool errorStatus=false;

		#endregion

		#region Methods - Event Handlers

		/// <summary>
		/// Protected function: Page_Load
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			//----------------------------------
			// Perform Page One-Time Initialize
			//----------------------------------

			#region First Time the page is loaded, update objects.

			if (!IsPostBack)
			{
			// Runs only on the first request, not on postbacks, so the lists are filled when the
			// page is first shown and not again on each button click.
			try
			{
				//-------------
				// Bind Objects
				//-------------
				LoadCompanyDropDownList();
				// Object types come from the enum names, sorted alphabetically. Each item's value
				// is the enum name, and that name is what the object URLs carry.
				ddlObjectType.DataSource = Enum.GetNames(typeof(SBOObjectTypes))
						.Cast<string>()
						.OrderBy(p => p);
				ddlObjectType.DataBind();
				LoadUDTDropDownList();
				LoadUDODropDownList();
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Page_Load failed with error!";
				// The message and stack trace go to tbStatus so the failure can be seen on the
				// page, and the same exception is also logged.
				tbStatus.Text = "Page_Load Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;

				log.Error(ex);
			}
			}

			#endregion

			//------------------------------------
			// Perform Page EVERY TIME Initialize
			//------------------------------------

			//-------------
			// Reset Labels
			//-------------
			lblMessage.Text = String.Empty;
		}

		/// <summary>
		/// Adds every configured company to all three panel lists, using the name as both text and
		/// value, so whichever panel is visible its selected value is the company name used in
		/// URLs.
		/// </summary>
		private void LoadCompanyDropDownList()
		{
			foreach (var companyConnectionInfo in B1ServerEnabler.Config.B1EnablerConfigManager.EnablerConfig.CompanyList)
			{
				ddlCompany.Items.Add(new ListItem(companyConnectionInfo.Name, companyConnectionInfo.Name));
				tbUdtCompany.Items.Add(new ListItem(companyConnectionInfo.Name, companyConnectionInfo.Name));
				tbUdoCompany.Items.Add(new ListItem(companyConnectionInfo.Name, companyConnectionInfo.Name));
			}
		}

		/// <summary>
		/// Picks the company from the visible panel, checking the UDT panel first, then the UDO
		/// panel, then falling back to ddlCompany. It returns "/" plus the name, or empty if no
		/// value is selected. Example: with the UDO panel visible and "CompA" chosen, the result is
		/// "/CompA", and "/udo/X/1.aspx" becomes "/CompA/udo/X/1.aspx".
		/// </summary>
		private String CompanyURLFragment
		{
			get
			{
				string companyURLFragment = string.Empty;
				if (pnlLoadUDT.Visible)
				{
					companyURLFragment = tbUdtCompany.SelectedValue != string.Empty ? "/" + tbUdtCompany.SelectedValue : string.Empty;
				}
				else if (pnlLoadUDO.Visible)
				{
					companyURLFragment = tbUdoCompany.SelectedValue != string.Empty ? "/" + tbUdoCompany.SelectedValue : string.Empty;
				}
				else
				{
					companyURLFragment = ddlCompany.SelectedValue != string.Empty ? "/" + ddlCompany.SelectedValue : string.Empty;
				}
				return companyURLFragment;
			}
		}

		/// <summary>
		/// Protected function: btnLoadObject_Click
		/// </summary>
		protected void btnLoadObject_Click(object sender, EventArgs e)
		{
			// Declared outside the try so the catch block can append any reply text already
			// received before the failure.
			var xmlProcessed = string.Empty;
			try
			{
				var companyURLFragment = CompanyURLFragment;
				string objectType = ddlObjectType.SelectedItem != null ? ddlObjectType.SelectedItem.Value : string.Empty;
				// When no read mode is selected the URL uses "edit".
				string readOnly = ddlReadOnly.SelectedItem != null ? ddlReadOnly.SelectedItem.Value : "edit";
				string key = tbKey.Text.Trim() != string.Empty ? tbKey.Text.Trim() : string.Empty;
				var acceptType = ddlAcceptType.SelectedValue;

				// Both a type and a key are required; the message in the else branch is also shown
				// when only the type is missing.
				if (objectType != string.Empty && key != string.Empty)
				{
					// Example: fragment "/CompA", mode "edit", type T, key "42" gives
					// "/CompA/object/edit/T/42.aspx".
					var url = String.Format(companyURLFragment + "/object/{0}/{1}/{2}.aspx", readOnly, objectType, key);
					// The accept query is added only to the displayed link; the request itself
					// uses the bare url, and JSON is chosen by calling DoEnablerGetAsJson.
					var urlWithAcceptHeader = acceptType.Equals("application/json") ? url + "?accept=application/json" : url;
	                
					urlLink.NavigateUrl = urlWithAcceptHeader;
					urlLink.Text = urlWithAcceptHeader;

					if (acceptType.Equals("application/json"))
					{
						// JSON replies are shown as returned, and tbStatus is cleared because no
						// separate raw reply is kept.
						xmlProcessed = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetAsJson(url, true);
						tbXML.Text = xmlProcessed;
						tbStatus.Text = "";
					}
					else
					{
						var res = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGet(url);
						// Extracts the BOM element. If none comes back, the whole reply is shown
						// in tbXML instead, and tbStatus always receives the raw reply.
						var payLoad = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("BOM", res, out errorStatus);

						xmlProcessed = payLoad == null ? res.OuterXml : B1ServerEnabler.Util.EnablerInterfaceUtility.FormatXml(payLoad);
						tbXML.Text = xmlProcessed;
						tbStatus.Text = res.OuterXml;
						if (errorStatus)
						{
							lblMessage.Text = "Load Object failed with error!";
						}
					}
				}
				else
				{
					lblMessage.Text = "A 'Key' must be provided when loading a B1 Object";
				}
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Load Object failed with error!";
				tbStatus.Text = "btnLoadObject_Click Error: " +
								System.Environment.NewLine +
								ex.Message +
								System.Environment.NewLine +
								ex.StackTrace;
				if (!string.IsNullOrEmpty(xmlProcessed))
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									xmlProcessed;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}


		/// <summary>
		/// Loads one UDO record by name and key, as JSON or XML according to ddlAcceptType.
		/// </summary>
		protected void btnLoadUDO_Click(object sender, EventArgs e)
		{
			var xmlProcessed = string.Empty;
			try
			{
				var companyURLFragment = CompanyURLFragment;

				// An empty UDO name stops the handler with a message. With a name but no key, no
				// request is sent.
				string udoName = tbUdoName.Text.Trim() != string.Empty ? tbUdoName.Text.Trim() : string.Empty;
				string key = tbUdoKey.Text.Trim() != string.Empty ? tbUdoKey.Text.Trim() : string.Empty;
				var acceptType = ddlAcceptType.SelectedValue;

				if (udoName != string.Empty)
				{
					var url = string.Empty;
					var urlWithAcceptHeader = acceptType.Equals("application/json") ? url + "?accept=application/json" : url;
					urlLink.NavigateUrl = urlWithAcceptHeader;
					urlLink.Text = urlWithAcceptHeader;

					if (udoName != string.Empty && key != string.Empty)
					{
						// Example: fragment "/CompA", UDO "U", key "7" gives
						// "/CompA/udo/U/7.aspx".
						url = String.Format(companyURLFragment + "/udo/{0}/{1}.aspx", udoName, key);
						if (acceptType.Equals("application/json"))
						{
							xmlProcessed = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetAsJson(url, true);
							tbXML.Text = xmlProcessed;
							tbStatus.Text = "";
						}
						else
						{
							var res = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGet(url);
							// The raw reply is saved before extraction, so if payload extraction
							// or formatting throws, the catch block can still append it.
							xmlProcessed = res.OuterXml;
							// The UDO element is formatted into tbXML, and errorStatus decides the
							// failure message.
							var udoEntry = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("UDO", res, out errorStatus);
							var xmlTextBox = B1ServerEnabler.Util.EnablerInterfaceUtility.FormatXml(udoEntry);
							tbXML.Text = xmlTextBox;
							tbStatus.Text = xmlProcessed;
							if (errorStatus)
							{
								lblMessage.Text = "Load UDO failed with error!";
							}
						}
					}
					else
					{
						lblMessage.Text = "A 'Key' must be provided when loading a UDO";
					}
				}
				else
				{
					lblMessage.Text = "You must select a 'UDO Name' when loading a UDO";
				}
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Load UDO failed with error!";
				tbStatus.Text = "btnLoadUDO_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (!string.IsNullOrEmpty(xmlProcessed))
				{
					tbStatus.Text += System.Environment.NewLine +
						"Content returned:" + System.Environment.NewLine +
						xmlProcessed;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}
		/// <summary>
		/// Protected function: btnLoadUDT_Click
		/// </summary>
		protected void btnLoadUDT_Click(object sender, EventArgs e)
		{
			// Kept outside the try so the catch block can append the server reply when parsing or
			// formatting fails after the GET.
			XmlDocument res = null;
			try
			{
				var companyURLFragment = CompanyURLFragment;

				string udtName = tbUdtName.Text.Trim() != string.Empty ? tbUdtName.Text.Trim() : string.Empty;
				string key = tbUdtKey.Text.Trim() != string.Empty ? tbUdtKey.Text.Trim() : string.Empty;
				string xmlProcessed = String.Empty;

				// With no UDT name, nothing is requested and no message is shown.
				if (udtName != string.Empty)
				{
					var url = string.Empty;

					// A key loads a single row (UDTEntry element); no key loads the whole table
					// (UDTdata element). Example: table "T", key "5" gives "/CompA/udt/T/5.aspx";
					// with no key it gives "/CompA/udt/T.aspx".
					if (key != string.Empty)
					{
						url = String.Format(companyURLFragment + "/udt/{0}/{1}.aspx", udtName, key);
						res = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGet(url);
						var udtEntry = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("UDTEntry", res, out errorStatus);
						xmlProcessed = B1ServerEnabler.Util.EnablerInterfaceUtility.FormatXml(udtEntry);
						if (errorStatus)
						{
							lblMessage.Text = "Load UDT failed with error!";
						}
					}
					else
					{
						url = String.Format(companyURLFragment + "/udt/{0}.aspx", udtName);
						res = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGet(url);
						var udtEntry = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("UDTdata", res, out errorStatus);
						xmlProcessed = B1ServerEnabler.Util.EnablerInterfaceUtility.FormatXml(udtEntry);
						if (errorStatus)
						{
							lblMessage.Text = "Load UDT failed with error!";
						}
					}
					// The link and both text boxes are set only after one of the two GETs has
					// succeeded.
					urlLink.NavigateUrl = url;
					urlLink.Text = url;
					tbXML.Text = xmlProcessed;
					tbStatus.Text = res.OuterXml;
				}
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Load UDT failed with error!";
				tbStatus.Text = "btnLoadUDT_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (res != null && res.OuterXml != string.Empty)
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									res.OuterXml;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}

		/// <summary>
		/// Protected function: btnDoUpdate_Click
		/// </summary>
		protected void btnDoUpdate_Click(object sender, EventArgs e)
		{
			XmlDocument result = null;
			try
			{
				// The request body is the current, possibly user-edited, text of tbXML, so a
				// record is normally loaded and edited before Update is clicked.
				var xml = tbXML.Text;
				string url = null;

				var companyURLFragment = CompanyURLFragment;

				// Objects post to "/uow/update/{type}/{key}.aspx", while UDTs and UDOs post back
				// to the same resource URL used to load them. A missing name or key leaves url
				// null.
				if (pnlLoadObjects.Visible)
				{
					string objectType = ddlObjectType.SelectedItem != null ? ddlObjectType.SelectedItem.Value : string.Empty;
					string key = tbKey.Text.Trim();
					if (objectType != string.Empty && key != string.Empty)
					{
						url = String.Format(companyURLFragment + "/uow/update/{0}/{1}.aspx", objectType, key);
					}
				}
				else if (pnlLoadUDT.Visible)
				{
					string udtName = tbUdtName.Text.Trim();
					string key = tbUdtKey.Text.Trim();
					if (udtName != string.Empty && key != string.Empty)
					{
						url = String.Format(companyURLFragment + "/udt/{0}/{1}.aspx", udtName, key);
					}
				}
				else //Update UDO
				{
					string udoName = tbUdoName.Text.Trim();
					string key = tbUdoKey.Text.Trim();
					if (udoName != string.Empty && key != string.Empty)
					{
						url = String.Format(companyURLFragment + "/udo/{0}/{1}.aspx", udoName, key);
					}
				}

				urlLink.NavigateUrl = url;
				urlLink.Text = url;
				result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
				// Failure is detected by a non-empty b1Reply:error element in the reply; the
				// errorStatus flag is not consulted here.
				var replyError = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("b1Reply:error", result, out errorStatus);
				if (replyError.InnerXml != string.Empty)
				{
					lblMessage.Text = "Update failed with error!";
				}
				tbStatus.Text = result.OuterXml;
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Update failed with error!";
				tbStatus.Text = "btnDoUpdate_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (result != null && result.OuterXml != string.Empty)
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									result.OuterXml;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}

		/// <summary>
		/// Deletes a business object. A URL is built only while the object panel is visible, which
		/// is the only panel where RadioButtonList1_SelectedIndexChanged shows this button.
		/// </summary>
		protected void btnDoDelete_Click(object sender, EventArgs e)
		{
			XmlDocument result = null;
			try
			{
				// The delete request is sent with an empty body.
				var xml = String.Empty;
				string url = null;

				var companyURLFragment = CompanyURLFragment;

				if (pnlLoadObjects.Visible)
				{
					string objectType = ddlObjectType.SelectedItem != null ? ddlObjectType.SelectedItem.Value : string.Empty;
					string key = tbKey.Text.Trim() != string.Empty ? tbKey.Text.Trim() : string.Empty;
					if (objectType != string.Empty && key != string.Empty)
					{
						// Example: type T, key "42" gives "/CompA/uow/delete/T/42.aspx".
						url = String.Format(companyURLFragment + "/uow/delete/{0}/{1}.aspx", objectType, key);
					}
				}

				urlLink.NavigateUrl = url;
				urlLink.Text = url;
				result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
				var replyError = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("b1Reply:error", result, out errorStatus);
				if (replyError.InnerXml != string.Empty)
				{
					lblMessage.Text = "Delete failed with error!";
				}
				tbStatus.Text = result.OuterXml;
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Delete failed with error!";
				tbStatus.Text = "btnDoDelete_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (result != null && result.OuterXml != string.Empty)
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									result.OuterXml;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}

        /// <summary>
        /// Posts tbXML as a new record. No key is used, since only the type or table name
        /// identifies the target.
        /// </summary>
        protected void btnInsert_Click(object sender, EventArgs e)
        {
            XmlDocument result = null;
            try
            {
                var xml = tbXML.Text;
                string url = string.Empty;

                var companyURLFragment = CompanyURLFragment;

                if (pnlLoadObjects.Visible)
                {
                    string objectType = ddlObjectType.SelectedItem != null ? ddlObjectType.SelectedItem.Value : string.Empty;
                    if (objectType != string.Empty)
                    {
                        // For objects, the POST and the status display happen only when a type is
                        // selected; otherwise result stays null.
                        url = String.Format(companyURLFragment + "/uow/insert/{0}.aspx", objectType);
                        result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
                        tbStatus.Text = result.OuterXml;
                    }
                }
                else if (pnlLoadUDT.Visible)
                {
                    string udtName = tbUdtName.Text.Trim();
                    // For UDTs and UDOs, url is reset to null so that a missing name is passed on
                    // to DoEnablerPost unchanged.
                    url = null;
                    if (udtName != string.Empty)
                    {
                        url = String.Format(companyURLFragment + "/udt/{0}.aspx", udtName);
                    }
                 
					result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
                    tbStatus.Text = result.OuterXml;
                   
                }
                else //Insert UDO
                {
                    string udoName = tbUdoName.Text.Trim();
                    url = null;
                    if (udoName != string.Empty)
                    {
                        url = String.Format(companyURLFragment + "/udo/{0}.aspx", udoName);
                    }
                    
					result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
                    tbStatus.Text = result.OuterXml;
                }
                // The error check runs on whichever result the branch produced, after the branches
                // finish.
                var replyError = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("b1Reply:error", result, out errorStatus);
                if (replyError.InnerXml != string.Empty)
                {
                    lblMessage.Text = "Insert failed with error!";
                }

                // The link is updated only after the request and the error check complete without
                // throwing.
                urlLink.NavigateUrl = url;
                urlLink.Text = url;
            }
			catch (Exception ex)
			{
				lblMessage.Text = "Insert failed with error!";
				tbStatus.Text = "btnInsert_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (result != null && result.OuterXml != string.Empty)
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									result.OuterXml;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}

		/// <summary>
		/// Index 0 shows the object panel, 1 the UDT panel and 2 the UDO panel. Delete and Preview
		/// appear only for objects, and Submit Batch only for UDTs. Any other index leaves the
		/// visibility unchanged.
		/// </summary>
		protected void RadioButtonList1_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (RadioButtonList1.SelectedIndex)
			{
				case 0:
					pnlLoadObjects.Visible = true;
					pnlLoadUDT.Visible = false;
					pnlLoadUDO.Visible = false;
					btnDoDelete.Visible = true;
					btnPreview.Visible = true;
					btnSubmitBatch.Visible = false;
					break;
				case 1:
					pnlLoadObjects.Visible = false;
					pnlLoadUDT.Visible = true;
					pnlLoadUDO.Visible = false;
					btnDoDelete.Visible = false;
					btnPreview.Visible = false;
					btnSubmitBatch.Visible = true;
					break;
				case 2:
					pnlLoadObjects.Visible = false;
					pnlLoadUDT.Visible = false;
					pnlLoadUDO.Visible = true;
					btnDoDelete.Visible = false;
					btnPreview.Visible = false;
					btnSubmitBatch.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Posts tbXML to "/uow/preview/{type}.aspx" and replaces the editor text with the
		/// formatted b1Reply:payload from the reply, so the user's input is overwritten by the
		/// server's preview.
		/// </summary>
		protected void btnPreview_Click(object sender, EventArgs e)
		{
			XmlDocument res = null;
			try
			{
				var xml = tbXML.Text;
				string url = string.Empty;

				var companyURLFragment = CompanyURLFragment;

				if (pnlLoadObjects.Visible)
				{
					string objectType = ddlObjectType.SelectedItem != null ? ddlObjectType.SelectedItem.Value : string.Empty;
					if (objectType != string.Empty)
					{
						url = String.Format(companyURLFragment + "/uow/preview/{0}.aspx", objectType);
						res = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
						var payLoad = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("b1Reply:payload", res, out errorStatus);
						var resFormatted = B1ServerEnabler.Util.EnablerInterfaceUtility.FormatXml(payLoad);
						tbStatus.Text = res.OuterXml;
						tbXML.Text = resFormatted;
						if (errorStatus)
						{
							lblMessage.Text = "Preview Object failed with error!";
						}
					}
				}
				else
				{
					// This text is shown whenever the object panel is hidden, which covers the UDO
					// panel as well as the UDT panel.
					tbStatus.Text = "*** Not Supported for UDTs ***";
				}
				urlLink.NavigateUrl = url;
				urlLink.Text = url;
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Preview failed with error!";
				tbStatus.Text = "btnPreview_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (res != null && res.OuterXml != string.Empty)
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									res.OuterXml;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}

		#endregion

		#region Methods - Helper

		/// <summary>
		/// GETs "/udo.aspx" for the current CompanyURLFragment and binds each UDO's Code and Name.
		/// ToList runs the query here, so the list is fully read before DataBind. Which field is
		/// displayed and which is used as the value is set in the markup.
		/// </summary>
		private void LoadUDODropDownList()
		{
			var resUDOList = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetForPayloadXElement(CompanyURLFragment + "/udo.aspx");

			var udos = from row in resUDOList.Element("UDOList").Elements("UDO")
					   select new { Code = row.Element("Code").Value, Name = row.Element("Name").Value };

			tbUdoName.DataSource = udos.ToList();

			tbUdoName.DataBind();
		}

		private void LoadUDTDropDownList()
		{
			// GETs "/udt.aspx" for the company of the visible panel and binds the Description and
			// TableName of each table. The where clause applies the rule stated in the comment
			// below.
			var resUDTList = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetForPayloadXElement(CompanyURLFragment + "/udt.aspx");

			//We ignore UDTs that do not have a TableName
			var udts = from row in resUDTList.Element("UDTList").Elements("UDT")
					   where row.Element("TableName").Value != String.Empty
					   select new { Description = row.Element("Description").Value, TableName = row.Element("TableName").Value };

			tbUdtName.DataSource = udts.ToList();

			tbUdtName.DataBind();
		}

		/// <summary>
		/// Reloads the UDT names for the newly selected company.
		/// </summary>
		protected void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadUDTDropDownList();
		}

		/// <summary>
		/// Reloads the UDO names for the newly selected company.
		/// </summary>
		protected void tbUdoCompany_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadUDODropDownList();
		}

		#region B1WebAPI Attempt in C# 2.0 Event Handlers

		/// <summary>
		/// Starts a unit of work and copies the first transactionId element into tbTransactionGUID,
		/// which UOWRegister requires. The name has no namespace, so it matches only unqualified
		/// elements; if none is found the box is cleared.
		/// </summary>
		protected void btnNewUOW_Click(object sender, EventArgs e)
		{
			try
			{
				var result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetAsXDocument(CompanyURLFragment + "/uow/new.aspx");
				var transactionElement = result.Descendants("transactionId").FirstOrDefault();
				var transactionGUID = transactionElement == null ? String.Empty : transactionElement.Value;
				tbTransactionGUID.Text = transactionGUID;

				DisplayB1WebAPIResults(result);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				DisplayException(ex);
			}
		}

		/// <summary>
		/// Looks up the payload and error elements in the B1Reply namespace. The whole reply goes
		/// to tbStatus; if the error text is empty or whitespace the payload is shown in tbXML,
		/// otherwise tbStatus is replaced by just the error element.
		/// </summary>
		private void DisplayB1WebAPIResults(XDocument xdoc)
		{
			XNamespace xmlns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
			XElement xPayload = xdoc.Descendants(xmlns + "payload").FirstOrDefault();
			XElement xError = xdoc.Descendants(xmlns + "error").FirstOrDefault();
			tbStatus.Text = xdoc.ToString();
			if (String.IsNullOrWhiteSpace(xError.Value))
			{
				tbXML.Text = xPayload.ToString();
			}
			else
			{
				lblMessage.Text = "B1WebAPI Error occurred!";
				tbStatus.Text = xError.ToString();
			}
		}

		/// <summary>
		/// Shows the exception type in lblMessage and the message plus stack trace in tbStatus.
		/// </summary>
		private void DisplayException(Exception ex)
		{
			lblMessage.Text = "Exception of type '" + ex.GetType().ToString() + "' occurred.";
			tbStatus.Text = ex.Message + System.Environment.NewLine + ex.StackTrace;
		}

		/// <summary>
		/// Registers tbXML as an update task in the current unit of work.
		/// </summary>
		protected void btnRegisterUpdate_Click(object sender, EventArgs e)
		{
			UOWRegister("update");
		}

		/// <summary>
		/// Registers tbXML as an insert task in the current unit of work.
		/// </summary>
		protected void btnRegisterInsert_Click(object sender, EventArgs e)
		{
			UOWRegister("insert");
		}

		/// <summary>
		/// Registers tbXML as a task in the unit of work named in tbTransactionGUID. A blank id
		/// throws, and the shared catch block displays that error. Example: "update", type T, key
		/// "42", id G gives "/CompA/uow/registerupdate/T/42/G.aspx"; "insert" drops the key and
		/// gives "/CompA/uow/registerinsert/T/G.aspx".
		/// </summary>
		private void UOWRegister(string action)
		{
			try
			{
				var xml = tbXML.Text;
				string url = null;

				var companyURLFragment = CompanyURLFragment;

				var uowId = tbTransactionGUID.Text;
				if (String.IsNullOrWhiteSpace(uowId))
				{
					throw new Exception("Attempted to register a task without specifying an UOW Id.");
				}

				if (pnlLoadObjects.Visible)
				{
					string objectType = ddlObjectType.SelectedItem != null ? ddlObjectType.SelectedItem.Value : string.Empty;
					// Only update adds the key, with a trailing slash so that it joins the id
					// segment in the format string.
					var key = action.Equals("insert") ? String.Empty : (tbKey.Text.Trim() + "/");
					if (objectType != string.Empty)
					{
						url = String.Format(companyURLFragment + "/uow/register{0}/{1}/{2}{3}.aspx", action, objectType, key, uowId);
					}
				}

				urlLink.NavigateUrl = url;
				urlLink.Text = url;
				var result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPostAsXDocument(xml, url);
				DisplayB1WebAPIResults(result);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				DisplayException(ex);
			}
		}

		protected void btnCommit_Click(object sender, EventArgs e)
		{
		}

		protected void btnRollback_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A sample batch with three tasks: a UDO insert, an object update and a UDT insert. It has
		/// a fixed BatchID, and the ____NAME____ placeholders must be replaced by hand in tbXML;
		/// nothing in this page substitutes them.
		/// </summary>
		private const string BATCH_XML_TEMPLATE = "<?xml version=\"1.0\" encoding=\"utf8\"?><UOWBatch>" +
												  "<BatchID>7b7f3b07-3a27-4487-9f68-8ad221f0a85e</BatchID>" +
												  "<ChangeList>" +
												  "<UOWTask><TaskType>UDO</TaskType><Action>insert</Action><Key /><B1ObjectTypeName>____UDO_NAME____</B1ObjectTypeName><TaskContent><UDO>____UDO_XML____" +
												  "</UDO></TaskContent></UOWTask>" +
												  "<UOWTask><TaskType>B1Object</TaskType><Action>update</Action><Key>____B1_OBJECT_KEY____</Key><B1ObjectTypeName>____BoObjectType_ENUM_VAL____</B1ObjectTypeName><TaskContent><BOM>____B1_OBJECT_XML____" +
												  "</BOM></TaskContent></UOWTask>" +
												  "<UOWTask><TaskType>UDT</TaskType><Action>insert</Action><Key /><B1ObjectTypeName>____UDT_NAME____</B1ObjectTypeName><TaskContent><UDTEntry>____UDT_ENTRY_XML____" +
												  "</UDTEntry></TaskContent></UOWTask>" +
												  "</ChangeList></UOWBatch>";

		protected void lnkBatchXML_Click(object sender, EventArgs e)
		{
			// Parsing and calling ToString re-serializes the template as indented XML without its
			// declaration.
			tbXML.Text = XElement.Parse(BATCH_XML_TEMPLATE).ToString();
		}

		/// <summary>
		/// Posts tbXML as a batch: objects go to "/batch.aspx" and UDTs to "/udt/batch.aspx". For
		/// UDOs the handler returns with a message before any request is sent.
		/// </summary>
		protected void btnSubmitBatch_Click(object sender, EventArgs e)
		{
			XmlDocument result = null;
			try
			{
				var xml = tbXML.Text;
				string url = null;

				var companyURLFragment = CompanyURLFragment;

				if (pnlLoadObjects.Visible)
				{
					url = companyURLFragment + "/batch.aspx";
				}
				else if (pnlLoadUDT.Visible)
				{
					url = companyURLFragment + "/udt/batch.aspx";
				}
				else
				{
					lblMessage.Text = "Batch not yet supported for UDOs.";
					return;
				}

				urlLink.NavigateUrl = url;
				urlLink.Text = url;
				result = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerPost(xml, url);
				// As in the update handler, a non-empty b1Reply:error element marks the batch as
				// failed.
				var replyError = B1ServerEnabler.Util.EnablerInterfaceUtility.GetPayLoadFromXmlDocument("b1Reply:error", result, out errorStatus);
				if (replyError.InnerXml != string.Empty)
				{
					lblMessage.Text = "Batch failed with error!";
				}
				tbStatus.Text = result.OuterXml;
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Update failed with error!";
				tbStatus.Text = "btnDoUpdate_Click Error: " +
					   System.Environment.NewLine +
					   ex.Message +
					   System.Environment.NewLine +
					   ex.StackTrace;
				if (result != null && result.OuterXml != string.Empty)
				{
					tbStatus.Text += System.Environment.NewLine +
									"XML returned:" + System.Environment.NewLine +
									result.OuterXml;
					log.Debug(tbStatus.Text);
				}

				log.Error(ex);
			}
		}

		#endregion

		#endregion
	}
}
