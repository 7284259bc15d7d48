/*
 * Drives an SAP Business One add-on form for adding or editing one real-time carrier record,
 * holding its credentials, server, provider and a free-form list of extra name/value properties. A
 * caller opens it through InitializeObjectWithCallback, which sets the record key and refresh
 * callback. It then registers the form, binds the screen items and fills the combos, and loads the
 * stored record when a key was given. Item events are routed to press, validate, combo-select and
 * click handlers. Saving writes an AdditionalExpenseProvider through AddToB1 or UpdateToB1, and a
 * successful save closes the form, which then runs the callback and releases the COM references.
 */
using System;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;

using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using nsoftware.InShip;
using log4net;
using System.Collections.Generic;
using melriNex.Helpers;
using melriNex.Objects.B2B;

namespace melriNex.Forms
{
	public class ZEDS_EditRealtimeCarrier : v33ParentSboForm
	{

		#region Constants

		public const string FORM_ID = "ZEDS_EditRealtimeCarrier";

		/// <summary>
		/// Set to true only after a successful add or update, and to false on a failed save or on
		/// Cancel. OnFormClose reads it to decide whether to run the caller's refresh callback, so
		/// closing the form any other way leaves it at its default false.
		/// </summary>
		private bool DoCallback = false;

		private const string DATATABLE_DT_ADDPROP = "DT_ADDPROP";
		private const string DATACOLUMN_DT_ADDPROP_PROPERTY = "Property";
		private const string DATACOLUMN_DT_ADDPROP_VALUE = "Value";

		private const string USERDATASOURCE_NAME = "Name";
		private const string USERDATASOURCE_SERVER = "Server";
		private const string USERDATASOURCE_PROVIDER_TYPE = "ProType";
		private const string USERDATASOURCE_PROV = "Prov";
		private const string USERDATASOURCE_ACCTNUM = "AcctNum";
		private const string USERDATASOURCE_USERID = "UserID";
		private const string USERDATASOURCE_PASS = "Pass";
		private const string USERDATASOURCE_DEVKEY = "DevKey";
		private const string USERDATASOURCE_METNUM = "MetNum";
		private const string USERDATASOURCE_ACCKEY = "AccKey";
		private const string USERDATASOURCE_ENABLED = "Enabled";

		private const string EDITTEXT_EDNAME = "edName";
		private const string COMBOBOX_CBPROV = "cbProv";
		private const string COMBOBOX_CBPROVTYPE = "cbProType";
		private const string EDITTEXT_EDACCTNUM = "edAcctNum";
		private const string EDITTEXT_EDUSERID = "edUserID";
		private const string EDITTEXT_EDPASS = "edPass";
		private const string EDITTEXT_EDDEVKEY = "edDevKey";
		private const string EDITTEXT_EDMETNUM = "edMetNum";
		private const string EDITTEXT_EDACCKEY = "edAccKey";
		private const string GRID_GRADDPROP = "grAddProp";
		private const string PICTUREBOX_PICADD = "picAdd";
		private const string PICTUREBOX_PICDEL = "picDel";
		private const string CHECKBOX_CBENABLED = "cbEnabled";
		private const string BUTTON_BTUPDATE = "btUpdate";
		private const string BUTTON_BTCANCEL = "btCancel";
		private const string EDITTEXT_EDSERVER = "edServer";

		#endregion

		#region Declarations

		/// <summary>
		/// Backs the additional-properties grid with two string columns, Property and Value. Its
		/// row indexes are used directly as grid row indexes for focus, validation and deletion.
		/// </summary>
		private SAPbouiCOM.DataTable dDT_ADDPROP;

		private Item itmName;
		private UserDataSource uName;

		private Item itmProv;
		private UserDataSource uProv;

		private Item itmAcctNum;
		private UserDataSource uAcctNum;

		private Item itmUserID;
		private UserDataSource uUserID;

		private Item itmPass;
		private UserDataSource uPass;

		private Item itmDevKey;
		private UserDataSource uDevKey;

		private Item itmMetNum;
		private UserDataSource uMetNum;

		private Item itmAccKey;
		private UserDataSource uAccKey;

		private Item itmEnabled;
		private UserDataSource uEnabled;

		private Item itmServer;
		private UserDataSource uServer;

		private UserDataSource uProvType;

		private Item itmedName;
		private EditText eedName;

		private Item itmcbProv;
		private ComboBox ccbProv;

		private Item itmcbProvType;
		private ComboBox ccbProvType;

		private Item itmedAcctNum;
		private EditText eedAcctNum;

		private Item itmedUserID;
		private EditText eedUserID;

		private Item itmedPass;
		private EditText eedPass;

		private Item itmedDevKey;
		private EditText eedDevKey;

		private Item itmedMetNum;
		private EditText eedMetNum;

		private Item itmedAccKey;
		private EditText eedAccKey;

		private Item itmgrAddProp;
		private Grid ggrAddProp;

		private Item itmpicAdd;
		private PictureBox ppicAdd;

		private Item itmpicDel;
		private PictureBox ppicDel;

		private Item itmcbEnabled;
		private CheckBox ccbEnabled;

		private Item itmbtUpdate;
		private Button bbtUpdate;

		private Item itmbtCancel;
		private Button bbtCancel;

		private Item itmedServer;
		private EditText eedServer;

		/// <summary>
		/// The key of the record being edited. Null or empty means the form is in add mode, and any
		/// other value makes PopulateControls load that record and makes the update button run
		/// UpdateToB1.
		/// </summary>
		private string _realtimeCarrierKey;

		#endregion

		public ZEDS_EditRealtimeCarrier()
		{
			_realtimeCarrierKey = null;
		}

		public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
		{
			log.Debug("Initialise ZEDS_EditRealtimeCarrier Form.");

			this.FormXMLFile = FORM_ID;
			// Registers the form under the key "<form UID>;<namespace without .Forms>" in the
			// add-on's form table, which is how later events find this instance. LoadScreen must
			// come after the base initialisation because it reads items from SboForm.
			this.InitializeObject(ParentAddOn, enSboFormTypes.sftNormal, FormUID);

			string ns = this.GetType().Namespace;
			// Strips the ".Forms" segment (six characters) from the namespace. For example,
			// "melriNex.Forms" becomes "melriNex". The registry key is then "<form UID>;melriNex". A
			// namespace without ".Forms" would make IndexOf return -1 and Remove throw.
			ns = ns.Remove(ns.IndexOf(".Forms"), 6);
			ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + ns, this);

			LoadScreen();
		}

		/// <summary>
		/// Binds the form's data table, user data sources and screen items by their UIDs, then
		/// fills the controls. A UID missing from the form definition makes the Item lookup throw
		/// before any control is populated.
		/// </summary>
		private void LoadScreen()
		{
			log.Debug("Loading ZEDS_EditRealtimeCarrier screen items.");

			dDT_ADDPROP = SboForm.DataSources.DataTables.Item(DATATABLE_DT_ADDPROP);

			uName = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAME);
			uServer = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SERVER);
			uProvType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PROVIDER_TYPE);
			uProv = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PROV);
			uAcctNum = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ACCTNUM);
			uUserID = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_USERID);
			uPass = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PASS);
			uDevKey = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DEVKEY);
			uMetNum = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_METNUM);
			uAccKey = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ACCKEY);
			uEnabled = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENABLED);

			itmedName = SboForm.Items.Item(EDITTEXT_EDNAME);
			eedName = (EditText) itmedName.Specific;

			itmcbProvType = SboForm.Items.Item(COMBOBOX_CBPROVTYPE);
			ccbProvType = (ComboBox) itmcbProvType.Specific;

			itmcbProv = SboForm.Items.Item(COMBOBOX_CBPROV);
			ccbProv = (ComboBox) itmcbProv.Specific;

			itmedAcctNum = SboForm.Items.Item(EDITTEXT_EDACCTNUM);
			eedAcctNum = (EditText) itmedAcctNum.Specific;

			itmedUserID = SboForm.Items.Item(EDITTEXT_EDUSERID);
			eedUserID = (EditText) itmedUserID.Specific;

			itmedPass = SboForm.Items.Item(EDITTEXT_EDPASS);
			eedPass = (EditText) itmedPass.Specific;

			itmedDevKey = SboForm.Items.Item(EDITTEXT_EDDEVKEY);
			eedDevKey = (EditText) itmedDevKey.Specific;

			itmedMetNum = SboForm.Items.Item(EDITTEXT_EDMETNUM);
			eedMetNum = (EditText) itmedMetNum.Specific;

			itmedAccKey = SboForm.Items.Item(EDITTEXT_EDACCKEY);
			eedAccKey = (EditText) itmedAccKey.Specific;

			itmgrAddProp = SboForm.Items.Item(GRID_GRADDPROP);
			ggrAddProp = (Grid) itmgrAddProp.Specific;

			itmpicAdd = SboForm.Items.Item(PICTUREBOX_PICADD);
			ppicAdd = (PictureBox) itmpicAdd.Specific;

			itmpicDel = SboForm.Items.Item(PICTUREBOX_PICDEL);
			ppicDel = (PictureBox) itmpicDel.Specific;

			itmcbEnabled = SboForm.Items.Item(CHECKBOX_CBENABLED);
			ccbEnabled = (CheckBox) itmcbEnabled.Specific;

			itmbtUpdate = SboForm.Items.Item(BUTTON_BTUPDATE);
			bbtUpdate = (Button) itmbtUpdate.Specific;

			itmbtCancel = SboForm.Items.Item(BUTTON_BTCANCEL);
			bbtCancel = (Button) itmbtCancel.Specific;

			itmedServer = SboForm.Items.Item(EDITTEXT_EDSERVER);
			eedServer = (EditText) itmedServer.Specific;

			PopulateControls();
		}

		/// <summary>
		/// Releases each COM wrapper held in the fields and nulls it, so a second call finds
		/// nothing left to release. It runs after OnFormClose in the form-close handler, which
		/// means the callback has already run by the time the references go.
		/// </summary>
		private void Release()
		{
			log.Debug("Release ZEDS_EditRealtimeCarrier screen items.");

			if(dDT_ADDPROP != null){
				Marshal.ReleaseComObject(dDT_ADDPROP);
				dDT_ADDPROP = null;
			}

			if(itmName != null){
				Marshal.ReleaseComObject(itmName);
				itmName = null;
			}

			if(itmServer != null){
				Marshal.ReleaseComObject(itmServer);
				itmServer = null;
			}

			if(itmcbProvType != null){
				Marshal.ReleaseComObject(itmcbProvType);
				itmcbProvType = null;
			}

			if(ccbProvType != null){
				Marshal.ReleaseComObject(ccbProvType);
				ccbProvType = null;
			}

			if(uName != null){
				Marshal.ReleaseComObject(uName);
				uName = null;
			}

			if(uServer != null){
				Marshal.ReleaseComObject(uServer);
				uServer = null;
			}

			if(uProvType != null){
				Marshal.ReleaseComObject(uProvType);
				uProvType = null;
			}

			if(itmProv != null){
				Marshal.ReleaseComObject(itmProv);
				itmProv = null;
			}

			if(uProv != null){
				Marshal.ReleaseComObject(uProv);
				uProv = null;
			}

			if(itmAcctNum != null){
				Marshal.ReleaseComObject(itmAcctNum);
				itmAcctNum = null;
			}

			if(uAcctNum != null){
				Marshal.ReleaseComObject(uAcctNum);
				uAcctNum = null;
			}

			if(itmUserID != null){
				Marshal.ReleaseComObject(itmUserID);
				itmUserID = null;
			}

			if(uUserID != null){
				Marshal.ReleaseComObject(uUserID);
				uUserID = null;
			}

			if(itmPass != null){
				Marshal.ReleaseComObject(itmPass);
				itmPass = null;
			}

			if(uPass != null){
				Marshal.ReleaseComObject(uPass);
				uPass = null;
			}

			if(itmDevKey != null){
				Marshal.ReleaseComObject(itmDevKey);
				itmDevKey = null;
			}

			if(uDevKey != null){
				Marshal.ReleaseComObject(uDevKey);
				uDevKey = null;
			}

			if(itmMetNum != null){
				Marshal.ReleaseComObject(itmMetNum);
				itmMetNum = null;
			}

			if(uMetNum != null){
				Marshal.ReleaseComObject(uMetNum);
				uMetNum = null;
			}

			if(itmAccKey != null){
				Marshal.ReleaseComObject(itmAccKey);
				itmAccKey = null;
			}

			if(uAccKey != null){
				Marshal.ReleaseComObject(uAccKey);
				uAccKey = null;
			}

			if(itmEnabled != null){
				Marshal.ReleaseComObject(itmEnabled);
				itmEnabled = null;
			}

			if(uEnabled != null){
				Marshal.ReleaseComObject(uEnabled);
				uEnabled = null;
			}

			//-- Items

			if(itmedName != null){
				Marshal.ReleaseComObject(itmedName);
				itmedName = null;
			}

			if(eedName != null){
				Marshal.ReleaseComObject(eedName);
				eedName = null;
			}

			if(itmedAcctNum != null){
				Marshal.ReleaseComObject(itmedAcctNum);
				itmedAcctNum = null;
			}

			if(eedAcctNum != null){
				Marshal.ReleaseComObject(eedAcctNum);
				eedAcctNum = null;
			}

			if(itmedUserID != null){
				Marshal.ReleaseComObject(itmedUserID);
				itmedUserID = null;
			}

			if(eedUserID != null){
				Marshal.ReleaseComObject(eedUserID);
				eedUserID = null;
			}

			if(itmedPass != null){
				Marshal.ReleaseComObject(itmedPass);
				itmedPass = null;
			}

			if(eedPass != null){
				Marshal.ReleaseComObject(eedPass);
				eedPass = null;
			}

			if(itmedDevKey != null){
				Marshal.ReleaseComObject(itmedDevKey);
				itmedDevKey = null;
			}

			if(eedDevKey != null){
				Marshal.ReleaseComObject(eedDevKey);
				eedDevKey = null;
			}

			if(itmedMetNum != null){
				Marshal.ReleaseComObject(itmedMetNum);
				itmedMetNum = null;
			}

			if(eedMetNum != null){
				Marshal.ReleaseComObject(eedMetNum);
				eedMetNum = null;
			}

			if(itmedAccKey != null){
				Marshal.ReleaseComObject(itmedAccKey);
				itmedAccKey = null;
			}

			if(eedAccKey != null){
				Marshal.ReleaseComObject(eedAccKey);
				eedAccKey = null;
			}

			if(itmgrAddProp != null){
				Marshal.ReleaseComObject(itmgrAddProp);
				itmgrAddProp = null;
			}

			if(ggrAddProp != null){
				Marshal.ReleaseComObject(ggrAddProp);
				ggrAddProp = null;
			}

			if(itmpicAdd != null){
				Marshal.ReleaseComObject(itmpicAdd);
				itmpicAdd = null;
			}

			if(ppicAdd != null){
				Marshal.ReleaseComObject(ppicAdd);
				ppicAdd = null;
			}

			if(itmpicDel != null){
				Marshal.ReleaseComObject(itmpicDel);
				itmpicDel = null;
			}

			if(ppicDel != null){
				Marshal.ReleaseComObject(ppicDel);
				ppicDel = null;
			}

			if(itmcbEnabled != null){
				Marshal.ReleaseComObject(itmcbEnabled);
				itmcbEnabled = null;
			}

			if(ccbEnabled != null){
				Marshal.ReleaseComObject(ccbEnabled);
				ccbEnabled = null;
			}

			if(itmbtUpdate != null){
				Marshal.ReleaseComObject(itmbtUpdate);
				itmbtUpdate = null;
			}

			if(bbtUpdate != null){
				Marshal.ReleaseComObject(bbtUpdate);
				bbtUpdate = null;
			}

			if(itmbtCancel != null){
				Marshal.ReleaseComObject(itmbtCancel);
				itmbtCancel = null;
			}

			if(bbtCancel != null){
				Marshal.ReleaseComObject(bbtCancel);
				bbtCancel = null;
			}
		}

		/// <summary>
		/// Logs the exception wrapped with the message, then shows the message and every exception
		/// message down the InnerException chain in both the status bar and a modal box. For
		/// example, "Error populating form" with an outer "A" and inner "B" becomes "Error
		/// populating form: A; B; ". A null exception shows only the message.
		/// </summary>
		private void HandleException(string Message, Exception ex)
		{
			log.Error(new Exception(Message, ex));
			StringBuilder sb = new StringBuilder();
			sb.Append(Message);
			if(ex != null) sb.Append(": ");
			while(ex != null){
				sb.Append(ex.Message);
				sb.Append("; ");
				ex = ex.InnerException;
			}
			SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
			SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
		}

		/// <summary>
		/// Runs before SAP applies an item event. Presses on the checkbox, Update and Cancel go to
		/// their own handlers, and every other event goes to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
		/// Whatever a handler returns becomes BubbleEvent, and false there stops SAP from
		/// completing the event. An exception is caught and shown rather than passed back to SAP.
		/// </summary>
		public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
		{
			log.Debug("Handle Item Event Before");
			try {
				switch(pVal.EventType){
				case BoEventTypes.et_ITEM_PRESSED:
					switch(pVal.ItemUID){
					case CHECKBOX_CBENABLED:
						BubbleEvent = CHECKBOX_CBENABLED_PRESSED_EVENT_BEFORE(pVal);
						break;
					case BUTTON_BTUPDATE:
						BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE(pVal);
						break;
					case BUTTON_BTCANCEL:
						BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(pVal);
						break;
					default:
						HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
						break;
					}
					break;
				default:
					HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
					break;
				}
			} catch (Exception e) {
				HandleException("Error in handle item event before", e);
			}
		}

		/// <summary>
		/// Runs after SAP has applied an item event, with the same routing for presses. On form
		/// close, OnFormClose runs first so the callback fires while the form objects are still
		/// referenced, and Release follows.
		/// </summary>
		public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
		{
			log.Debug("Handle Item Event After");
			try {
				switch(pVal.EventType){
				case BoEventTypes.et_ITEM_PRESSED:
					switch(pVal.ItemUID){
					case CHECKBOX_CBENABLED:
						BubbleEvent = CHECKBOX_CBENABLED_PRESSED_EVENT_AFTER(pVal);
						break;
					case BUTTON_BTUPDATE:
						BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(pVal);
						break;
					case BUTTON_BTCANCEL:
						BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal);
						break;
					default:
						HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
						break;
					}
					break;
				case BoEventTypes.et_FORM_CLOSE:
					OnFormClose();
					Release();
					BubbleEvent = true;
					break;
				default:
					HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
					break;
				}
			} catch (Exception e) {
				HandleException("Error in handle item event after", e);
			}
		}

		/// <summary>
		/// The refresh action supplied by the opener. It is invoked only from OnFormClose, and only
		/// after a successful save.
		/// </summary>
		private Action UpdateForm { get; set; }

		/// <summary>
		/// The callback and key are stored before InitializeObject because that call runs straight
		/// through LoadScreen into PopulateControls, which reads the key to choose between edit
		/// mode and add mode.
		/// </summary>
		public void InitializeObjectWithCallback(v33ParentSboAddOn ParentAddOn, string FormUID, Action UpdateCallback, string RealtimeCarrierKey)
		{
			UpdateForm = UpdateCallback;
			_realtimeCarrierKey = RealtimeCarrierKey;
			this.InitializeObject(ParentAddOn, FormUID);
		}

		/// <summary>
		/// Sets the add and delete icons from a Resources folder beside the running assembly, then
		/// fills the provider and provider-type combos. The combos are filled before any record
		/// loads, so the loaded provider values have matching combo entries. The shared recordset
		/// is released in finally even when a step throws.
		/// </summary>
		private void PopulateControls()
		{
			log.Debug("Populating ZEDS_EditRealtimeCarrier controls.");
			Recordset rs = null;

			try {
				string assemblyLoc = System.Reflection.Assembly.GetExecutingAssembly().Location;
				assemblyLoc = System.IO.Path.GetDirectoryName(assemblyLoc);
				ppicAdd.Picture = assemblyLoc+"\\Resources\\plus.png";
				ppicDel.Picture = assemblyLoc+"\\Resources\\minus.png";

				rs = GetNewRecordSet();
				PopulateProviderCombo(rs);
				PopulateProviderTypesCombo();

				if(_realtimeCarrierKey != null && !string.IsNullOrEmpty(_realtimeCarrierKey)){
					LoadRealtimeCarrierData();
				} else {
					bbtUpdate.Caption = "Add";
					SboForm.Title = "Add Real-time Carrier";
				}
			} catch (Exception e) {
				HandleException("Error populating form", e);
			} finally {
				if(rs != null) Marshal.ReleaseComObject(rs);
			}
		}

		/// <summary>
		/// Adds one entry per EzratesProviders member, with the member's integer value as the combo
		/// value and its name minus the first character as the description. For example, a member
		/// named "aBc" with value 2 shows as "Bc" under value "2". SetProviderUserSource relies on
		/// these integer strings.
		/// </summary>
		private void PopulateProviderTypesCombo(){
			foreach (EzratesProviders ezProType in Enum.GetValues(typeof (EzratesProviders))){
				int value = (int)ezProType;
				string text = ezProType.ToString();
				ccbProvType.ValidValues.Add(value.ToString(), ezProType.ToString().Substring(1,text.Length-1));
			}
		}

		/// <summary>
		/// Copies a stored record into the user data sources, which are bound to the screen items.
		/// The checkbox takes "Y" or "N", and a null provider or provider type becomes an empty
		/// string. The form stays frozen while the fields change, and finally unfreezes it even if
		/// loading throws.
		/// </summary>
		private void LoadRealtimeCarrierData()
		{
			SboForm.Freeze(true);

			try{
				AdditionalExpenseProvider ap = new AdditionalExpenseProvider();
				ap.LoadByKey(SBO_Company, _realtimeCarrierKey);

				uEnabled.Value = ap.Enabled ? "Y" : "N";
				uName.Value = ap.Name;
				uProv.Value = ap.Provider == null ? "" : ap.Provider;
				uAccKey.Value = ap.Definition.AccessKey;
				uAcctNum.Value = ap.Definition.AccountNumber;
				uDevKey.Value = ap.Definition.DeveloperKey;
				uMetNum.Value = ap.Definition.MeterNumber;
				uPass.Value = ap.Definition.Password;
				uUserID.Value = ap.Definition.UserId;
				uServer.Value = ap.Definition.Server;
				uProvType.Value = ap.Definition.ProviderType == null ? string.Empty : ap.Definition.ProviderType.ToString();

				//Additional Properties
				if(ap.Definition.AdditionalProperties != null){
					// Appends as many rows as there are stored properties and fills them from
					// index 0, which assumes the table starts empty on a new form. With two
					// properties, rows 0 and 1 are filled in enumeration order.
					dDT_ADDPROP.Rows.Add(ap.Definition.AdditionalProperties.Count);
					int i = 0;
					foreach(KeyValuePair<string, string> item in ap.Definition.AdditionalProperties){
						dDT_ADDPROP.SetValue(DATACOLUMN_DT_ADDPROP_PROPERTY, i, item.Key);
						// The post-increment comes after the row index is read, so a property's
						// key and its value land in the same row before moving on.
						dDT_ADDPROP.SetValue(DATACOLUMN_DT_ADDPROP_VALUE, i++, item.Value);
					}
				}
			} finally {
				SboForm.Freeze(false);
			}
		}

		/// <summary>
		/// Formats the provider type into a stored query and returns the Code of the first row
		/// found. It returns an empty string when no row matches, or after showing the error when
		/// the query throws.
		/// </summary>
		private string GetProviderCodeByType(string providerType){
			try {
				using (RecordSetReader reader = new RecordSetReader(SBO_Company)) {
					Recordset rs = reader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery ("SQL_GetProviderCodeByType"), providerType));
					if(!rs.EoF){
						return rs.Fields.Item("Code").Value.ToString();
					}
				}
			} catch (Exception e) {
				HandleException(e.Message, e);
			}
			return string.Empty;
		}

		/// <summary>
		/// Chooses the query by database type, HANA or not, and clears any existing combo entries
		/// first so a repeat call does not leave duplicates. A blank entry goes first so no
		/// provider can be selected. Each row then adds Code as the value and U_ProviderType as the
		/// description, and that description is what the update button saves as ProviderName.
		/// </summary>
		private void PopulateProviderCombo(Recordset rs)
		{
			string sSQL = QueryHelper.GetResourceQuery ("SQL_GetProviderList", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
			rs.DoQuery (sSQL);

			while (ccbProv.ValidValues.Count > 0) {
				ccbProv.ValidValues.Remove (0, BoSearchKey.psk_ByDescription);
			}
			ccbProv.ValidValues.Add ("", "");
			while (!rs.EoF) {
				ccbProv.ValidValues.Add (rs.Fields.Item ("Code").Value.ToString (), rs.Fields.Item ("U_ProviderType").Value.ToString ());
				rs.MoveNext ();
			}
		}

		/// <summary>
		/// BubbleEvent starts as true, so every before-event other than a failed validate proceeds.
		/// </summary>
		public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
		{
			BubbleEvent = true;
			switch(pVal.EventType){
			case BoEventTypes.et_VALIDATE:
				// Validate events from any item reach this check. It acts only when the event's
				// column UID is the Property column, and a false result keeps the user in the
				// cell.
				BubbleEvent = ValidateAdditionalProperty (pVal);
				break;
			}
		}

		/// <summary>
		/// A provider-type selection resolves the matching provider code into the provider field.
		/// Clicks on the plus and minus pictures add or delete a property row. BubbleEvent is set
		/// to true after the switch, whatever happened in it.
		/// </summary>
		public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
		{
			switch(pVal.EventType){
			case BoEventTypes.et_COMBO_SELECT:
				if (pVal.ItemUID == COMBOBOX_CBPROVTYPE) {
					SetProviderUserSource ();
				};
				break;
			case BoEventTypes.et_CLICK:
				switch(pVal.ItemUID){
				case PICTUREBOX_PICADD:
					AddAdditionalProperty ();
					break;
				case PICTUREBOX_PICDEL:
					DeleteSelectedAdditionalProperty ();
					break;
				}
				break;
			}
			
			BubbleEvent = true;
		}

		/// <summary>
		/// Maps the selected provider-type value ("0" to "3") to a provider type name and stores
		/// the matching provider code, which updates the bound provider combo. Any other value
		/// leaves the provider field unchanged, and a type with no matching record sets it to an
		/// empty string.
		/// </summary>
		private void SetProviderUserSource(){
			switch(ccbProvType.Selected.Value){
			case "0":
				uProv.Value = GetProviderCodeByType ("FedEx");
				break;
			case "1":
				uProv.Value = GetProviderCodeByType ("UPS");
				break;
			case "2":
				uProv.Value = GetProviderCodeByType ("USPS");
				break;
			case "3":
				uProv.Value = GetProviderCodeByType ("Canada Post");
				break;
			}
		}

		/// <summary>
		/// Only logs. It returns true so the checkbox press goes ahead.
		/// </summary>
		public bool CHECKBOX_CBENABLED_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
		{
			log.Debug("CHECKBOX_CBENABLED_PRESSED_EVENT_BEFORE");

			return true;
		}

		public bool CHECKBOX_CBENABLED_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
		{
			log.Debug("CHECKBOX_CBENABLED_PRESSED_EVENT_AFTER");

			return true;
		}

		/// <summary>
		/// The whole save runs before SAP processes the press. Every path returns true, so the
		/// press itself is never blocked, and a declined confirmation or a failed validation simply
		/// leaves the form open.
		/// </summary>
		public bool BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
		{
			log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE");

			if (SBO_Application.MessageBox("Save all changes?", 1, "Yes", "No") != 1)
			{
				return true;
			}

			if (ValidateRequiredFields() == false){
				return true;
			}

			string provName="";
			// Looks up the provider's description by matching the combo value against the provider
			// field. The name stays empty when no entry matches, including the blank entry.
			for(int ii=0;ii<ccbProv.ValidValues.Count; ii++){
				if(ccbProv.ValidValues.Item(ii).Value == uProv.Value){
					provName = ccbProv.ValidValues.Item(ii).Description;
					break;
				}
			}

			//Additional Properties
			AdditionalExpenseProviderAdditionalProperties addProps = new AdditionalExpenseProviderAdditionalProperties();
			// Collects every grid row as a key and value, in row order. Blank names cannot reach
			// this point because ValidateRequiredFields rejects them.
			for(int ii=0; ii<dDT_ADDPROP.Rows.Count; ii++){
				addProps.Add(dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_PROPERTY, ii).ToString(), dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_VALUE, ii).ToString());
			}

			AdditionalExpenseProvider ap;

			// A null or empty key takes the add path, matching the mode the form was opened in.
			if(string.IsNullOrEmpty(_realtimeCarrierKey)){
				ap = new AdditionalExpenseProvider {
					Enabled = uEnabled.Value == "Y",
					Name = uName.Value.Trim(),
					Provider = uProv.Value.Trim(),
					ProviderName = provName,
					Definition = new AdditionalExpenseProviderDefinition {
						AccessKey = uAccKey.Value.Trim(),
						AccountNumber = uAcctNum.Value.Trim(),
						DeveloperKey = uDevKey.Value.Trim(),
						MeterNumber = uMetNum.Value.Trim(),
						Password = uPass.Value.Trim(),
						UserId = uUserID.Value.Trim(),
						Server = uServer.Value.Trim(),
						ProviderType = uProvType.Value.Trim(),
						AdditionalProperties = addProps
					}
				};

				// On failure the form stays open with the error in the status bar, so the user can
				// correct the fields and try again.
				if(ap.AddToB1(SBO_Company) == false){
					SBO_Application.SetStatusBarMessage(ap.Message, BoMessageTime.bmt_Long, true);
					DoCallback = false;
					return true;
				}
			} else {
				// Loading the stored record first keeps any fields this form does not set at their
				// saved values. The Definition is then replaced whole, so the grid rows become the
				// complete set of additional properties.
				ap = new AdditionalExpenseProvider();
				ap.Code = _realtimeCarrierKey;

				if (ap.LoadByKey(SBO_Company, _realtimeCarrierKey) == false) {
					SBO_Application.MessageBox(ap.Message, 1, "Ok", "", "");
					DoCallback = false;
					return true;
				}

				ap.Enabled = uEnabled.Value == "Y";
				ap.Name = uName.Value.Trim();
				ap.Provider = uProv.Value.Trim();
				ap.ProviderName = provName;
				ap.Definition = new AdditionalExpenseProviderDefinition {
					AccessKey = uAccKey.Value.Trim(),
					AccountNumber = uAcctNum.Value.Trim(),
					DeveloperKey = uDevKey.Value.Trim(),
					MeterNumber = uMetNum.Value.Trim(),
					Password = uPass.Value.Trim(),
					UserId = uUserID.Value.Trim(),
					Server = uServer.Value.Trim(),
					ProviderType = uProvType.Value.Trim(),
					AdditionalProperties = addProps
				};
				if(ap.UpdateToB1(SBO_Company) == false){
					SBO_Application.SetStatusBarMessage(ap.Message, BoMessageTime.bmt_Long, true);
					DoCallback = false;
					return true;
				}
			}

			// Closing here raises the form-close event, and OnFormClose then runs the callback
			// because DoCallback is now true.
			DoCallback = true;
			SboForm.Close();
			return true;
		}

		/// <summary>
		/// Only logs, since the save already ran in the before-event.
		/// </summary>
		public bool BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
		{
			log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_AFTER");

			return true;
		}

		/// <summary>
		/// On confirmation, DoCallback is cleared before closing so the caller is not asked to
		/// refresh. Declining leaves the form and its edits as they are.
		/// </summary>
		public bool BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
		{
			log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE");
			if (SBO_Application.MessageBox("Any changes made will be lost. Continue?", 1, "Yes", "No") == 1){
				DoCallback = false;
				SboForm.Close();
			}
			return true;
		}

		public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
		{
			log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_AFTER");

			return true;
		}

		/// <summary>
		/// Appends an empty row and puts focus on its first column. With three rows, the new row is
		/// index 3.
		/// </summary>
		private void AddAdditionalProperty ()
		{
			dDT_ADDPROP.Rows.Add();
			ggrAddProp.SetCellFocus (dDT_ADDPROP.Rows.Count - 1, 0);
		}

		/// <summary>
		/// Warns when the table is empty or no row is selected. Otherwise it removes only the first
		/// selected row in row order, using the grid row index as the data table index.
		/// </summary>
		private void DeleteSelectedAdditionalProperty ()
		{
			if (dDT_ADDPROP.Rows.Count == 0) {
				SBO_Application.MessageBox ("There are no properties to delete.", 1, "Ok");
			} else if (ggrAddProp.Rows.SelectedRows.Count == 0) {
				SBO_Application.MessageBox ("Please select a row to delete.", 1, "Ok");
			} else {
				dDT_ADDPROP.Rows.Remove(ggrAddProp.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));
			}
		}

		/// <summary>
		/// Rejects a property name that matches another row's name, ignoring case. For example,
		/// "Color" on row 2 is rejected when row 0 holds "COLOR". An empty name is never treated as
		/// a duplicate here, and blanks are caught at save time instead.
		/// </summary>
		private bool ValidateAdditionalProperty(ItemEvent pVal){
			if (pVal.ColUID == DATACOLUMN_DT_ADDPROP_PROPERTY)
			{
				int changedRow = pVal.Row;
				string prop = dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_PROPERTY, changedRow).ToString();
				for(int ii=0; ii<dDT_ADDPROP.Rows.Count; ii++){
					if(ii == changedRow) continue;
					if(dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_PROPERTY, ii).ToString().ToUpper() == prop.ToUpper() && prop != string.Empty){
						SBO_Application.MessageBox("Properties may not have the same name.", 1, "Ok", "", "");
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Checks Name, User ID, Server and Password in that order, then looks for property rows
		/// with blank names. Only the first failure is reported, and the offending field or grid
		/// cell gets the focus so the user lands on it.
		/// </summary>
		private bool ValidateRequiredFields()
		{
			if (string.IsNullOrEmpty(uName.Value))
			{
				SBO_Application.MessageBox("Please enter a Name.", 1, "Ok");
				itmedName.Click(BoCellClickType.ct_Regular);
				return false;
			}
			if (string.IsNullOrEmpty(uUserID.Value))
			{
				SBO_Application.MessageBox("Please enter a User ID.", 1, "Ok");
				itmedUserID.Click(BoCellClickType.ct_Regular);
				return false;
			}
			if (string.IsNullOrEmpty(uServer.Value))
			{
				SBO_Application.MessageBox("Please enter a Server URL.", 1, "Ok");
				itmedServer.Click(BoCellClickType.ct_Regular);
				return false;
			}
			if (string.IsNullOrEmpty(uPass.Value))
			{
				SBO_Application.MessageBox("Please enter a password.", 1, "Ok");
				itmedPass.Click(BoCellClickType.ct_Regular);
				return false;
			}

			for(int ii=0; ii<dDT_ADDPROP.Rows.Count; ii++){
				if(string.IsNullOrEmpty(dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_PROPERTY, ii).ToString())){
					SBO_Application.MessageBox("Property name cannot be blank.", 1, "Ok");
					ggrAddProp.SetCellFocus(ii, 0);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Runs on every form close, whether from Update, Cancel or the window itself. The callback
		/// fires only when one was supplied and the last save succeeded.
		/// </summary>
		private void OnFormClose()
		{
			log.Debug("OnFormClose");
			if (UpdateForm != null){
				if(DoCallback) UpdateForm();
			}
		}

		/// <summary>
		/// One logger per class, named after the declaring type, and shared by every instance of
		/// the form.
		/// </summary>
		protected static readonly ILog log = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);
	}
}
