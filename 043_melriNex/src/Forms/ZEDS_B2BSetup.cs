/*
 * Provides a SAP Business One form for choosing B2B defaults: a store front, a shipping group, a
 * search-results layout template and a product-details template. InitializeObject (or
 * InitializeObjectWithCallback) loads the form layout, registers the instance with the add-on, and
 * then calls LoadScreen. LoadScreen binds the typed control fields, and PopulateControls fills the
 * combos from user tables and template metadata. LoadSettings then reads one serialized B2BConfig
 * row and selects its stored values, which is why the combos must be filled first. Pressing button
 * "1" in update mode runs SaveSettings, which copies the selections back into Config and writes
 * the row. Closing the form runs the optional callback and releases the cached UI COM objects.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Reflection;
using melreTro;
using System.Text.RegularExpressions;
using welnoTra.BLL.Objects;
using melriNex.Helpers;
using melriNex.Utils;
using welnoTra.BLL.Objects.RestClients;

namespace melriNex.Forms
{
	public class ZEDS_B2BSetup : melreTro.v33ParentSboForm
	{
		/// <summary>
		/// One log4net logger per declaring type, shared by all instances of this form.
		/// </summary>
		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Also assigned to FormXMLFile, so it names both the form type and its layout.
		/// </summary>
		public const string FORM_ID = "ZEDS_B2BSetup";

		#region controls

		/// <summary>
		/// The UIDs below must match the items in the form layout, because LoadScreen looks up each
		/// one by these strings.
		/// </summary>
		const string USERDATASOURCE_FOLDERDS = "FolderDS";

		const string FOLDER_GLOBALFLD = "GlobalFld";

		/// <summary>
		/// "1" and "2" are the standard SAP Business One OK/Update and Cancel button UIDs, and the
		/// item event handlers route presses on them.
		/// </summary>
		const string BUTTON_1 = "1";

		const string BUTTON_2 = "2";

		const string COMBOBOX_STORECBO = "StoreCbo";
		const string COMBOBOX_SHIPGRPCBO = "ShipGrpCbo";
		const string COMBOBOX_SRCHLAYCBO = "SrchLayCbo";
		const string COMBOBOX_PDTPLCBO = "PDTplCbo";

		const string STATICTEXT_STORELBL = "StoreLbl";
		const string STATICTEXT_SHIPGRPLBL = "ShipGrpLbl";
		const string STATICTEXT_SRCHLAYLBL = "SrchLayLbl";
		const string STATICTEXT_PDTPLLBL = "PDTplLbl";

		#endregion

		/// <summary>
		/// Cached control wrappers. Release finds them by reflection because their type names
		/// contain SAPbouiCOM.
		/// </summary>
		private UserDataSource uFolderDS;
		private Item itmGlobalFld;
		private Folder fGlobalFld;
		private Item itm1;
		private Button b1;
		private Item itm2;
		private Button b2;
		private Item itmStoreCbo;
		private ComboBox cStoreCbo;
		private Item itmShipGrpCbo;
		private ComboBox cShipGrpCbo;
		private Item itmSrchLayCbo;
		private ComboBox cSrchLayCbo;
		private Item itmPDTplCbo;
		private ComboBox cPDTplCbo;
		private Item itmStoreLbl;
		private StaticText sStoreLbl;
		private Item itmShipGrpLbl;
		private StaticText sShipGrpLbl;
		private Item itmSrchLayLbl;
		private StaticText sSrchLayLbl;
		private Item itmPDTplLbl;
		private StaticText sPDTplLbl;

		public ZEDS_B2BSetup()
		{
		}

		public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
		{
			log.Debug("Initialise ZEDS_B2BSetup Form.");
			FormXMLFile = FORM_ID;
			base.InitializeObject(ParentAddOn, enSboFormTypes.sft_Custom, FormUID);

			// The namespace must contain ".Forms". Otherwise IndexOf returns -1, Remove throws
			// ArgumentOutOfRangeException, and initialisation stops before the form is registered.
			var oNamespaceName = GetType().Namespace;
			// This strips ".Forms" (6 characters) from the namespace. For example,
			// "melriNex.Forms" becomes "melriNex", so the
			// registration key is "<form UID>;melriNex".
			oNamespaceName = oNamespaceName.Remove(oNamespaceName.IndexOf(".Forms"), 6);
			ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + oNamespaceName, this);

			// Runs last, after the form is created and registered, so the item lookups work
			// against a live SboForm.
			LoadScreen();
		}


		/// <summary>
		/// Each Items.Item lookup is cast through Specific to its typed control. The fields must
		/// all be set before PopulateControls, because the combo loaders and config methods use
		/// them directly.
		/// </summary>
		private void LoadScreen()
		{
			log.Debug("Loading ZEDS_B2BSetup screen items.");
			uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
			itmGlobalFld = SboForm.Items.Item(FOLDER_GLOBALFLD);
			fGlobalFld = (Folder)itmGlobalFld.Specific;

			itm1 = SboForm.Items.Item(BUTTON_1);
			b1 = (Button)itm1.Specific;

			itm2 = SboForm.Items.Item(BUTTON_2);
			b2 = (Button)itm2.Specific;

			itmStoreCbo = SboForm.Items.Item(COMBOBOX_STORECBO);
			cStoreCbo = (ComboBox)itmStoreCbo.Specific;

			itmShipGrpCbo = SboForm.Items.Item(COMBOBOX_SHIPGRPCBO);
			cShipGrpCbo = (ComboBox)itmShipGrpCbo.Specific;

			itmSrchLayCbo = SboForm.Items.Item(COMBOBOX_SRCHLAYCBO);
			cSrchLayCbo = (ComboBox)itmSrchLayCbo.Specific;

			itmPDTplCbo = SboForm.Items.Item(COMBOBOX_PDTPLCBO);
			cPDTplCbo = (ComboBox)itmPDTplCbo.Specific;

			itmStoreLbl = SboForm.Items.Item(STATICTEXT_STORELBL);
			sStoreLbl = (StaticText)itmStoreLbl.Specific;

			itmShipGrpLbl = SboForm.Items.Item(STATICTEXT_SHIPGRPLBL);
			sShipGrpLbl = (StaticText)itmShipGrpLbl.Specific;

			itmSrchLayLbl = SboForm.Items.Item(STATICTEXT_SRCHLAYLBL);
			sSrchLayLbl = (StaticText)itmSrchLayLbl.Specific;

			itmPDTplLbl = SboForm.Items.Item(STATICTEXT_PDTPLLBL);
			sPDTplLbl = (StaticText)itmPDTplLbl.Specific;

			PopulateControls();
		}

		/// <summary>
		/// Walks every non-public instance field and releases those whose type comes from
		/// SAPbouiCOM. SAPbobsCOM objects, Config and strings are skipped. Each released field is
		/// set to null, so a repeated call skips it. Any exception ends the loop and is only
		/// logged.
		/// </summary>
		private void Release()
		{
			try
			{
				var fields = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

				foreach (var field in fields)
				{
					if (field.FieldType.FullName.Contains("SAPbouiCOM"))
					{
						var fieldValue = field.GetValue(this);
						if (fieldValue != null)
						{
							System.Runtime.InteropServices.Marshal.ReleaseComObject(field.GetValue(this));
							field.SetValue(this, null);
						}
					}
				}
			}
			catch (Exception ex)
			{
				var msg = String.Format("Release COM objects: {0}", ex.Message.ToString());
				log.Error(msg, ex);
			}
		}

		/// <summary>
		/// Reports the message together with the whole inner-exception chain. For example, message
		/// "LoadComboStoreFront" with exception "A" wrapping "B" gives "LoadComboStoreFront: A; B;
		/// ". The text goes to the log, the status bar and a modal box with a single OK button.
		/// </summary>
		private void HandleException(string Message, Exception ex)
		{
			log.Error(new Exception(Message, ex));
			StringBuilder sbSBO_DI_UI_ERR = new StringBuilder();
			sbSBO_DI_UI_ERR.Append(Message);
			if (ex != null)
				sbSBO_DI_UI_ERR.Append(": ");
			while (ex != null)
			{
				sbSBO_DI_UI_ERR.Append(ex.Message);
				sbSBO_DI_UI_ERR.Append("; ");
				ex = ex.InnerException;
			}

			SBO_Application.StatusBar.SetText(sbSBO_DI_UI_ERR.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
			SBO_Application.MessageBox(sbSBO_DI_UI_ERR.ToString(), 1, "&Ok", "", "");
		}

		/// <summary>
		/// A false BubbleEvent cancels SAP's own handling of the event. Presses on buttons 1 and 2
		/// take their value from the button handlers, and every other case goes to the explicit
		/// handler, which sets true. On an exception the error is shown and BubbleEvent keeps the
		/// value it came in with.
		/// </summary>
		public override void HANDLE_ITEM_EVENT_BEFORE(String FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
		{
			log.Debug("Handle Item Event Before");
			try
			{

				switch (pVal.EventType)
				{
					case BoEventTypes.et_ITEM_PRESSED:
						switch (pVal.ItemUID)
						{
							case BUTTON_1:
								BubbleEvent = this.BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
								break;
							case BUTTON_2:
								BubbleEvent = this.BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
								break;
							default:
								this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
								break;
						}
						break;
					default:
						this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
						break;
				}

			}
			catch (Exception ex)
			{
				this.HandleException("Error in handle item event before", ex);
			}
		}

		/// <summary>
		/// For button presses the result comes from the after-handlers, which all return true.
		/// </summary>
		public override void HANDLE_ITEM_EVENT_AFTER(String FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
		{
			log.Debug("Handle Item Event After");
			try
			{
				switch (pVal.EventType)
				{
					case BoEventTypes.et_ITEM_PRESSED:
						switch (pVal.ItemUID)
						{
							case BUTTON_1:
								BubbleEvent = this.BUTTON_1_PRESSED_EVENT_AFTER(pVal);
								break;
							case BUTTON_2:
								BubbleEvent = this.BUTTON_2_PRESSED_EVENT_AFTER(pVal);
								break;
							default:
								this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
								break;
						}
						break;
					case BoEventTypes.et_FORM_CLOSE:
						// The callback runs before Release, while the control fields are still
						// set.
						this.OnFormClose();
						this.Release();
						BubbleEvent = true;
						break;
					default:
						this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
						break;
				}
			}
			catch (Exception ex)
			{
				this.HandleException("Error in handle item event after", ex);
			}
		}

		/// <summary>
		/// Recomputed on every access from the helper's prefix rule.
		/// </summary>
		private string UDT_PORTAL_CONFIG
		{
			get
			{
				return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
			}
		}

		private string UDT_CPORDERPADUDFS {
			get {
				return UDTComplianceHelper.GetUDTPrefix("ZEDS_CPORDERPADUDFS");
			}
		}

		/// <summary>
		/// Holds the whole serialized B2BConfig in the single row keyed "ZB2BCFG1".
		/// </summary>
		private const string UDF_ZED_CONFIG = "U_zed_Config";

		const string ORDERPAD_APPLICATION = "ZPORCO";
		const string B2B_APPLICATION = "ZB1CPB2B";
		const string HELP_URL = "https://docs.example";
		const string LOCATION_HEADER = "Header";
		const string LOCATION_LINE = "Line";

		private bool HasB2BLicense
		{
			get
			{
				var result = LicenseHelper.CheckApplicationLicense(this.SBO_Company, B2B_APPLICATION, this.SBO_Application);
				return result;
			}
		}

		/// <summary>
		/// Null until LoadSettings runs. From then on it holds the deserialized row or a fresh
		/// B2BConfig.
		/// </summary>
		private B2BConfig Config
		{
			get;
			set;
		}


		private string sBaseURLFromCPConfig = string.Empty;

		/// <summary>
		/// Invoked from OnFormClose. It stays null when the form is opened through plain
		/// InitializeObject.
		/// </summary>
		System.Action UpdateFromConfig = null;

		/// <summary>
		/// resolve cyclic dependency
		/// </summary>
		public void InitializeObjectWithCallback(v33ParentSboAddOn parentAddOn, string FormUID, System.Action Callback)
		{
			UpdateFromConfig = Callback;
			InitializeObject(parentAddOn, FormUID);
		}

		/// <summary>
		/// The form is frozen while the controls are filled, and the finally block unfreezes it
		/// even when a loader fails.
		/// </summary>
		private void PopulateControls()
		{
			log.Debug("Populating ZEDS_B2BSetup controls.");
			try
			{
				SboForm.Freeze(true);
				// populate combos
				LoadComboShippingGroup();
				// All four combos are filled before LoadSettings, so the stored codes exist among
				// their valid values when SetGlobalConfig selects them.
				LoadComboStoreFront();
				LoadComboSearchResult();
				LoadComboProductDetails();

				LoadSettings();

				// Opens the form on the global folder tab.
				fGlobalFld.Select();
			}
			catch (Exception ex)
			{
				HandleException("Error populating form", ex);
			}
			finally
			{
				SboForm.Freeze(false);
			}
		}

		/// <summary>
		/// Returning true lets SAP continue its standard handling for every event not handled
		/// above.
		/// </summary>
		public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
		{
			BubbleEvent = true;
		}

		public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
		{
			BubbleEvent = true;
		}

		/// <summary>
		/// In update mode this saves and returns false, so SAP's own button action is cancelled and
		/// the form stays open. A successful save switches to OK mode, so the next press returns
		/// true and proceeds normally. A failed save leaves update mode in place. In any other mode
		/// the press passes straight through.
		/// </summary>
		public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
			log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

			try
			{
				if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
				{
					if (SaveSettings())
					{
						SboForm.Mode = BoFormMode.fm_OK_MODE;
					}
					return false;
				}

				return true;

			}
			catch (Exception ex)
			{
				HandleException("Error populating form", ex);
				return false;
			}

		}

		public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
			log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
			return true;
		}

		public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
			log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
			return true;
		}

		public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
			log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
			return true;
		}

		/// <summary>
		/// Each row of the shipping group table becomes a combo entry, with Code as the value and
		/// U_Name as the description. The Recordset is released in finally whether or not the query
		/// succeeds.
		/// </summary>
		private void LoadComboShippingGroup()
		{
			log.Debug("Populating combobox Shipping Group.");
			Recordset oRec = null;

			try
			{
				const string qryShippingGroup = @"SELECT ""Code"", ""U_Name"" FROM ""@ZEDS_ADDEXPGRP""";
				oRec = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
				oRec.DoQuery(qryShippingGroup);
				// An empty table leaves the combo with no entries and no selection.
				if (oRec.RecordCount > 0)
				{
					oRec.MoveFirst();
					while (!oRec.EoF)
					{
						cShipGrpCbo.ValidValues.Add(oRec.Fields.Item("Code").Value.ToString(), oRec.Fields.Item("U_Name").Value.ToString());
						oRec.MoveNext();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException("LoadComboShippingGroup", ex);
			}
			finally
			{
				if (oRec != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRec);
			}
		}

		private void LoadComboStoreFront()
		{
			log.Debug("Populating combobox Shipping Group.");
			Recordset oRec = null;

			try
			{
				const string qryStoreFront = @"SELECT ""Code"", ""U_Name"" FROM ""@ZEDS_WEBSTORE""";
				oRec = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
				oRec.DoQuery(qryStoreFront);
				if (oRec.RecordCount > 0)
				{
					oRec.MoveFirst();
					while (!oRec.EoF)
					{
						// Shorten "Name" to be used in combo
						string nameShown = oRec.Fields.Item("U_Name").Value.ToString();
						// Descriptions are capped at 150 characters. A 200-character name becomes
						// its first 147 characters plus "...", and a name of 150 or fewer
						// characters is left unchanged.
						if (nameShown.Length > 150)
						{
							nameShown = $"{nameShown.Substring(0, 147)}...";
						}

						cStoreCbo.ValidValues.Add(oRec.Fields.Item("Code").Value.ToString(), nameShown);
						oRec.MoveNext();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException("LoadComboStoreFront", ex);
			}
			finally
			{
				if (oRec != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRec);
			}
		}

		private const string TEMPLATECONTEXT_PRODUCTDETAILS = "ProductDetails";
		private const string TEMPLATECONTEXT_SEARCH = "Search";

		/// <summary>
		/// Entries are cleared first, then every template whose comma-separated TemplateContext has
		/// a part exactly equal to "Search" is added. "ProductDetails,Search" matches, but "
		/// Search" and "Search Results" do not, because parts are not trimmed. Null contexts are
		/// skipped.
		/// </summary>
		private void LoadComboSearchResult()
		{
			log.Debug("Populating combobox Search result default Layout template.");
			try
			{
				ControlHelper.ClearValidValues(cSrchLayCbo);

				List<TemplateMeta> allMetaTemplates = new List<TemplateMeta>();

				TemplateMetaService svcTemplateMetaService = TemplateMetaServiceUtils.InitService(this.SBO_Company);
				allMetaTemplates = svcTemplateMetaService.GetAllTemplateMeta();

				// The throw is caught below and reported, which leaves the combo empty.
				if (allMetaTemplates == null)
				{
					throw new ArgumentNullException("Template Meta Service returned null");
				}

				allMetaTemplates.ForEach(x =>
				{
					if (
						x.TemplateContext != null &&
						x.TemplateContext.Split(',').ToList().Any(y => TEMPLATECONTEXT_SEARCH.Split(',')
						.ToList().Contains(y))
					)
					{
						cSrchLayCbo.ValidValues.Add(x.FileName, x.FriendlyName);
					}
				}
				);
			}
			catch (Exception ex)
			{
				HandleException("LoadComboSearchResult", ex);
			}
		}

		/// <summary>
		/// Same filter as LoadComboSearchResult, matching the "ProductDetails" context instead.
		/// Each entry uses FileName as the value and FriendlyName as the description.
		/// </summary>
		private void LoadComboProductDetails()
		{
			log.Debug("Populating combobox Product Details default Layout template.");
			try
			{
				ControlHelper.ClearValidValues(cPDTplCbo);

				List<TemplateMeta> allMetaTemplates = new List<TemplateMeta>();

				TemplateMetaService svcTemplateMetaService = TemplateMetaServiceUtils.InitService(this.SBO_Company);

				allMetaTemplates = svcTemplateMetaService.GetAllTemplateMeta();

				allMetaTemplates.ForEach(x =>
				{
					if (
						x.TemplateContext != null && x.TemplateContext.Split(',').ToList().Any(y =>
						TEMPLATECONTEXT_PRODUCTDETAILS.Split(',').ToList().Contains(y))
					)
					{
						cPDTplCbo.ValidValues.Add(x.FileName, x.FriendlyName);
					}
				}
				);
			}
			catch (Exception ex)
			{
				HandleException("LoadComboProductDetails", ex);
			}
		}

		/// <summary>
		/// Copies the combo selections into Config and serializes it into U_zed_Config. The row
		/// "ZB2BCFG1" is updated if it exists, and otherwise added with that text as both Code and
		/// Name. Returns true only when the DI call returns 0.
		/// </summary>
		private bool SaveSettings()
		{
			log.Debug("Save");

			int lRetCode = 0;
			UserTable oUserTable = null;

			try
			{
				oUserTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);

				// Must run before serialization, or the saved row would hold the values last
				// loaded rather than the current selections.
				GetGlobalConfig();

				if (oUserTable.GetByKey("ZB2BCFG1"))
				{
					oUserTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = B2BConfig.Serialize(Config);

					lRetCode = oUserTable.Update();
				}
				else
				{
					oUserTable.Code = "ZB2BCFG1";
					oUserTable.Name = "ZB2BCFG1";
					oUserTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = B2BConfig.Serialize(Config);

					lRetCode = oUserTable.Add();
				}

				if (lRetCode != 0)
				{
					string errMsg = string.Empty;
					// Replaces the nonzero return code with the company's last error so the thrown
					// exception carries its message.
					SBO_Company.GetLastError(out lRetCode, out errMsg);
					throw new Exception(errMsg);
				}

				return true;
			}
			catch (Exception ex)
			{
				dorneNoMenuOption.HandleException("Unable to save settings.", ex);
				return false;
			}
			finally
			{
				// The UserTable is released on every path, including a failed GetByKey or save.
				if (oUserTable != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(oUserTable);
					oUserTable = null;
				}
			}
		}


		/// <summary>
		/// Reads the single config row into Config and then pushes it into the combos. A missing
		/// row or an empty value yields a new B2BConfig. A value that fails to deserialize is only
		/// logged, and Config keeps its previous value.
		/// </summary>
		private void LoadSettings()
		{
			log.Debug("LoadSettings");

			try
			{
				SboForm.Freeze(true);

				UserTable oUserTable = null;
				oUserTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);

				string configValue = String.Empty;
				if (oUserTable.GetByKey("ZB2BCFG1"))
				{
					configValue = oUserTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
				}

				if (!String.IsNullOrEmpty(configValue))
				{
					try
					{
						Config = B2BConfig.Deserialize(configValue);
					}
					catch (Exception ex)
					{
						log.Error(ex);
					}
				}
				else
				{
					//if there is no row create a new one
					Config = new B2BConfig();
				}

				SetGlobalConfig();

			}
			catch (Exception ex)
			{
				HandleException("Unable to load current settings", ex);
			}
			finally
			{
				SboForm.Freeze(false);
			}
		}

		private void GetGlobalConfig()
		{
			log.Debug("GetGlobalConfig");

			try
			{
				// An unselected combo is stored as an empty string, which SetGlobalConfig later
				// treats as no selection.
				Config.DefaultStoreFront = cStoreCbo.Selected == null ? String.Empty : cStoreCbo.Selected.Value;
				Config.DefaultShippingGroup = cShipGrpCbo.Selected == null ? String.Empty : cShipGrpCbo.Selected.Value;
				Config.DefaultSearchResultsLayout = cSrchLayCbo.Selected == null ? String.Empty : cSrchLayCbo.Selected.Value;
				Config.DefaultProductDetailsTemplate = cPDTplCbo.Selected == null ? String.Empty : cPDTplCbo.Selected.Value;
			}
			catch (Exception ex)
			{
				HandleException("Unable to get global config settings", ex);
			}

		}


		/// <summary>
		/// Selects each combo by the value GetGlobalConfig stored, skipping blank values. If one
		/// Select throws, the combos after it are left unset and the error is reported.
		/// </summary>
		private void SetGlobalConfig()
		{
			log.Debug("SetGlobalConfig");

			try
			{
				if (Config != null)
				{
					if (!String.IsNullOrWhiteSpace(Config.DefaultStoreFront))
					{
						cStoreCbo.Select(Config.DefaultStoreFront);
					}

					if (!String.IsNullOrWhiteSpace(Config.DefaultShippingGroup))
					{
						cShipGrpCbo.Select(Config.DefaultShippingGroup);
					}

					if (!String.IsNullOrWhiteSpace(Config.DefaultSearchResultsLayout))
					{
						cSrchLayCbo.Select(Config.DefaultSearchResultsLayout);
					}

					if (!String.IsNullOrWhiteSpace(Config.DefaultProductDetailsTemplate))
					{
						cPDTplCbo.Select(Config.DefaultProductDetailsTemplate);
					}
				}
			}
			catch (Exception ex)
			{
				HandleException("Unable to load the Global configuration settings", ex);
			}
		}

		/// <summary>
		/// Lets the code that opened the form react once the form closes, for example to reload
		/// from the saved config.
		/// </summary>
		private void OnFormClose()
		{
			if (UpdateFromConfig != null)
			{
				UpdateFromConfig();
			}

			log.Debug("OnFormClose");
		}
	}
}
