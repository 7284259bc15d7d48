/*
 * Shows the details of one workflow message inside the SAP Business One client and lets the user
 * edit its stored XML. After InitializeObject binds the screen items, PopulateControls stores the
 * message id and fills row 0 of the DTHDR data table in a set order. First comes the indented
 * message XML, then the header fields read from zed_WorkFlowMessages joined to its folder, then
 * the business-rule results, whose query is built from those header values and whose alerts fill
 * the DTGrid table. Event handlers then react to the user: pressing BUTTON_1 in update mode writes
 * the edited XML back, selecting a grid row copies that alert into the header fields, the two
 * linked buttons open the related document or batch log, and clicking folder 33 opens an XML
 * editor window on its own thread. Closing the form releases COM references held in the fields.
 */
using System;
using SAPbouiCOM;
using System.IO;
using melreTro;
using melriNex.Helpers;


namespace melriNex.Forms
{
    /// <summary>
    /// Form wrapper whose SboForm, SBO_Application, SBO_Company and m_ParentAddon come from the
    /// v33ParentSboForm base; the single row 0 of DTHDR and the sMessageId field are the state its
    /// methods share.
    /// </summary>
    public class ZEDS_MSGDETAILNV : v33ParentSboForm
    {
        #region Variables

        /// <summary>
        /// The form ID doubles as the layout name assigned to FormXMLFile in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_MSGDETAILNV";

        private const string DATATABLE_DTXML = "DTXML";
        /// <summary>
        /// Grid table with one row per rules-engine alert, filled by LoadGridBR; its three columns
        /// below are copied into DTHDR whenever a row is selected.
        /// </summary>
        private const string DATATABLE_DTGRID = "DTGrid";
        private const string DATACOLUMN_DTGRID_SUMMARY = "Summary";
        private const string DATACOLUMN_DTGRID_DETAILS = "Details";
        private const string DATACOLUMN_DTGRID_TYPE = "Type";

        /// <summary>
        /// Header table used with exactly one row, added by PopulateControls; every read and write
        /// in this class addresses row index 0, and the columns below back the form's edit fields.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_TRNS = "Trns";
        private const string DATACOLUMN_DTHDR_B1KEY = "B1Key";
        private const string DATACOLUMN_DTHDR_FOLDER = "Folder";
        private const string DATACOLUMN_DTHDR_B1OBJ = "B1Obj";
        private const string DATACOLUMN_DTHDR_BRERR = "BRErr";
        private const string DATACOLUMN_DTHDR_WAR = "War";
        private const string DATACOLUMN_DTHDR_SYSERR = "SysErr";
        private const string DATACOLUMN_DTHDR_WFLOW = "WFlow";
        private const string DATACOLUMN_DTHDR_SPSPO = "SPSPo";
        private const string DATACOLUMN_DTHDR_FILE = "File";
        private const string DATACOLUMN_DTHDR_SUMM = "Summ";
        private const string DATACOLUMN_DTHDR_TYPE = "Type";
        private const string DATACOLUMN_DTHDR_DETAILS = "Details";
        private const string DATACOLUMN_DTHDR_DOCENTRY = "DocEntry";
        private const string DATACOLUMN_DTHDR_SYSTEME = "SystemE";
        private const string DATACOLUMN_DTHDR_DATEM = "DateM";
        private const string DATACOLUMN_DTHDR_DATEC = "DateC";
        /// <summary>
        /// Holds the indented message XML shown in RxmlTxt; UpdateXML saves from the RxmlTxt
        /// control's current value rather than reading this column.
        /// </summary>
        private const string DATACOLUMN_DTHDR_RXML = "Rxml";
        private const string DATACOLUMN_DTHDR_NEXTR = "NextR";

        private const string USERDATASOURCE_FOLDERDS = "FolderDS";

        private const string STATICTEXT_B1KEYLBL = "B1KeyLbl";
        private const string STATICTEXT_TRNSLBL = "TrnsLbl";
        private const string EDITTEXT_TRNSTXT = "TrnsTxt";
        /// <summary>
        /// A press on this button is handled before the client acts on it, and in update mode that
        /// handler saves the edited XML; see BUTTON_1_PRESSED_EVENT_BEFORE.
        /// </summary>
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        private const string EDITTEXT_B1KEYTXT = "B1KeyTxt";
        private const string STATICTEXT_B1OBJLBL = "B1ObjLbl";
        private const string EDITTEXT_B1OBJTXT = "B1ObjTxt";
        private const string GRID_GRID = "Grid";
        private const string STATICTEXT_FOLDERLBL = "FolderLbl";
        private const string EDITTEXT_FOLDERTXT = "FolderTxt";
        private const string STATICTEXT_BRERRLBL = "BRErrLbl";
        private const string EDITTEXT_BRERRTXT = "BRErrTxt";
        private const string STATICTEXT_WARLBL = "WarLbl";
        private const string EDITTEXT_WARTXT = "WarTxt";
        private const string STATICTEXT_SYSERRLBL = "SysErrLbl";
        private const string STATICTEXT_WFLOWLBL = "WFlowLbl";
        private const string EDITTEXT_WFLOWTXT = "WFlowTxt";
        private const string STATICTEXT_DATECLBL = "DateCLbl";
        private const string EDITTEXT_DATECTXT = "DateCTxt";
        private const string STATICTEXT_SPSPOLBL = "SPSPoLbl";
        private const string EDITTEXT_SPSPOTXT = "SPSPoTxt";
        private const string STATICTEXT_FILELBL = "FileLbl";
        private const string EDITTEXT_FILETXT = "FileTxt";
        private const string STATICTEXT_DATEMLBL = "DateMLbl";
        private const string EDITTEXT_DATEMTXT = "DateMTxt";
        private const string STATICTEXT_NEXTRLBL = "NextRLbl";
        private const string EDITTEXT_NEXTRTXT = "NextRTxt";
        private const string EDITTEXT_SYSERRTXT = "SysErrTxt";
        /// <summary>
        /// The folder with ID "31" is clicked during PopulateControls, so the form opens on that
        /// tab.
        /// </summary>
        private const string FOLDER_31 = "31";
        private const string FOLDER_32 = "32";
        /// <summary>
        /// A click on folder "33" is intercepted and cancelled in HANDLE_ITEM_EVENT_BEFORE; it
        /// opens the XML editor window instead of switching tabs.
        /// </summary>
        private const string FOLDER_33 = "33";
        private const string STATICTEXT_DETAILSLBL = "DetailsLbl";
        private const string EDITTEXT_DETAILSTXT = "DetailsTxt";
        private const string STATICTEXT_SUMMLBL = "SummLbl";
        private const string EDITTEXT_SUMMTXT = "SummTxt";
        private const string STATICTEXT_TYPELBL = "TypeLbl";
        private const string EDITTEXT_TYPETXT = "TypeTxt";
        private const string EDITTEXT_RXMLTXT = "RxmlTxt";
        /// <summary>
        /// Opens the batch log form for the WFlow value of the header row.
        /// </summary>
        private const string LINKEDBUTTON_WLNK = "WLnk";
        /// <summary>
        /// Opens the SAP document identified by the B1Obj and B1Key values of the header row.
        /// </summary>
        private const string LINKEDBUTTON_B1LNK = "B1Lnk";

        /// <summary>
        /// Bound in LoadScreen to the form's DTGrid and DTHDR data tables and released in Release.
        /// </summary>
        private SAPbouiCOM.DataTable dDTGrid;
        private SAPbouiCOM.DataTable dDTHDR;

        private SAPbouiCOM.Item itmFolderDS;
        private SAPbouiCOM.UserDataSource uFolderDS;
        /// <summary>
        /// Each Item field is paired with its typed Specific control; LoadScreen fills both members
        /// of each pair and Release frees both.
        /// </summary>
        private SAPbouiCOM.Item itmB1KeyLbl { get; set; }
        private SAPbouiCOM.StaticText sB1KeyLbl { get; set; }
        private SAPbouiCOM.Item itmTrnsLbl { get; set; }
        private SAPbouiCOM.StaticText sTrnsLbl { get; set; }
        private SAPbouiCOM.Item itmTrnsTxt { get; set; }
        private SAPbouiCOM.EditText eTrnsTxt { get; set; }
        private SAPbouiCOM.Item itm1 { get; set; }
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itm2 { get; set; }
        private SAPbouiCOM.Button b2;
        private SAPbouiCOM.Item itmB1KeyTxt { get; set; }
        private SAPbouiCOM.EditText eB1KeyTxt { get; set; }
        private SAPbouiCOM.Item itmB1ObjLbl;
        private SAPbouiCOM.StaticText sB1ObjLbl;
        private SAPbouiCOM.Item itmB1ObjTxt;
        private SAPbouiCOM.EditText eB1ObjTxt;
        /// <summary>
        /// The grid item and its Grid control, used to select rows in GRID_GRID_PRESSED_EVENT_AFTER
        /// and LoadGridBR.
        /// </summary>
        private SAPbouiCOM.Item itmGrid;
        private SAPbouiCOM.Grid gGrid;
        private SAPbouiCOM.Item itmFolderLbl { get; set; }
        private SAPbouiCOM.StaticText sFolderLbl { get; set; }
        private SAPbouiCOM.Item itmFolderTxt { get; set; }
        private SAPbouiCOM.EditText eFolderTxt { get; set; }
        private SAPbouiCOM.Item itmBRErrLbl { get; set; }
        private SAPbouiCOM.StaticText sBRErrLbl { get; set; }
        private SAPbouiCOM.Item itmBRErrTxt { get; set; }
        private SAPbouiCOM.EditText eBRErrTxt { get; set; }
        private SAPbouiCOM.Item itmWarLbl { get; set; }
        private SAPbouiCOM.StaticText sWarLbl { get; set; }
        private SAPbouiCOM.Item itmWarTxt { get; set; }
        private SAPbouiCOM.EditText eWarTxt { get; set; }
        private SAPbouiCOM.Item itmSysErrLbl { get; set; }
        private SAPbouiCOM.StaticText sSysErrLbl { get; set; }
        private SAPbouiCOM.Item itmWFlowLbl { get; set; }
        private SAPbouiCOM.StaticText sWFlowLbl { get; set; }
        private SAPbouiCOM.Item itmWFlowTxt { get; set; }
        private SAPbouiCOM.EditText eWFlowTxt { get; set; }
        private SAPbouiCOM.Item itmDateCLbl { get; set; }
        private SAPbouiCOM.StaticText sDateCLbl { get; set; }
        private SAPbouiCOM.Item itmDateCTxt { get; set; }
        private SAPbouiCOM.EditText eDateCTxt { get; set; }
        private SAPbouiCOM.Item itmSPSPoLbl { get; set; }
        private SAPbouiCOM.StaticText sSPSPoLbl { get; set; }
        private SAPbouiCOM.Item itmSPSPoTxt { get; set; }
        private SAPbouiCOM.EditText eSPSPoTxt { get; set; }
        private SAPbouiCOM.Item itmFileLbl { get; set; }
        private SAPbouiCOM.StaticText sFileLbl { get; set; }
        private SAPbouiCOM.Item itmFileTxt { get; set; }
        private SAPbouiCOM.EditText eFileTxt { get; set; }
        private SAPbouiCOM.Item itmDateMLbl { get; set; }
        private SAPbouiCOM.StaticText sDateMLbl { get; set; }
        private SAPbouiCOM.Item itmDateMTxt { get; set; }
        private SAPbouiCOM.EditText eDateMTxt { get; set; }
        private SAPbouiCOM.Item itmNextRLbl { get; set; }
        private SAPbouiCOM.StaticText sNextRLbl { get; set; }
        private SAPbouiCOM.Item itmNextRTxt { get; set; }
        private SAPbouiCOM.EditText eNextRTxt { get; set; }
        private SAPbouiCOM.Item itmSysErrTxt { get; set; }
        private SAPbouiCOM.EditText eSysErrTxt { get; set; }
        private SAPbouiCOM.Item itm31 { get; set; }
        private SAPbouiCOM.Folder f31;
        private SAPbouiCOM.Item itm32 { get; set; }
        private SAPbouiCOM.Folder f32;
        private SAPbouiCOM.Item itm33 { get; set; }
        private SAPbouiCOM.Folder f33;
        private SAPbouiCOM.Item itmDetailsLbl { get; set; }
        private SAPbouiCOM.StaticText sDetailsLbl { get; set; }
        private SAPbouiCOM.Item itmDetailsTxt { get; set; }
        private SAPbouiCOM.EditText eDetailsTxt { get; set; }
        private SAPbouiCOM.Item itmSummLbl { get; set; }
        private SAPbouiCOM.StaticText sSummLbl { get; set; }
        private SAPbouiCOM.Item itmSummTxt { get; set; }
        private SAPbouiCOM.EditText eSummTxt { get; set; }
        private SAPbouiCOM.Item itmTypeLbl { get; set; }
        private SAPbouiCOM.StaticText sTypeLbl { get; set; }
        private SAPbouiCOM.Item itmTypeTxt { get; set; }
        private SAPbouiCOM.EditText eTypeTxt { get; set; }
        private SAPbouiCOM.Item itmRxmlTxt { get; set; }
        private SAPbouiCOM.EditText eRxmlTxt { get; set; }
        private SAPbouiCOM.Item itmWLnk { get; set; }
        private SAPbouiCOM.LinkedButton lWLnk;
        private SAPbouiCOM.Item itmB1Lnk { get; set; }
        private SAPbouiCOM.LinkedButton lB1Lnk;

        /// <summary>
        /// Menu IDs passed to ActivateMenuItem by the B1Lnk handler; which one is used depends on
        /// the B1Obj value.
        /// </summary>
        private const string sMenuSO = "2050";
        private const string sMenuDelivery = "2051";
        private const string sMenuInvoices = "2053";
        private const string sMenuPickList = "16642";

        /// <summary>
        /// Set by PopulateControls; read by QueryMessageId for every query and passed to the XML
        /// editor. While it is empty, QueryMessageId yields NULL and the queries match no row.
        /// </summary>
        private string sMessageId = "";

        #endregion

        /// <summary>
        /// Logger keyed on this class's type, shared by all instances.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All setup happens in InitializeObject, so a new instance has no SAP form until that is
        /// called.
        /// </summary>
        public ZEDS_MSGDETAILNV() { }

        /// <summary>
        /// Creates and registers the SAP form, then binds its items; PopulateControls relies on
        /// those bindings, so this must be called first.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_MSGDETAILNV Form.");

            // Set ahead of base.InitializeObject so the layout name is in place when that call
            // runs.
            FormXMLFile = ZEDS_MSGDETAILNV.FORM_ID;

            base.InitializeObject(ParentAddOn, enSboFormTypes.Standard, FormUID);

            //Do this so that it can be closed and seen again  
            string namespaceform = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex" and the registry key reads "<UniqueID>;melriNex". Registering the form
            // under that key lets it be closed and found again.
            namespaceform = namespaceform.Remove(namespaceform.IndexOf(".Forms"), 6);
            // The namespace must contain ".Forms": otherwise IndexOf returns -1, Remove throws
            // ArgumentOutOfRangeException and the form is never registered or loaded.
            ParentAddOn.SBOForms.Add(base.SboForm.UniqueID + ";" + namespaceform, this);
            // Runs after the base initialisation because it reads items and data sources from
            // base.SboForm.
            LoadScreen();
        }

        /// <summary>
        /// Assign screen items to variables
        /// </summary>
        private void LoadScreen()
        {
            // Every ID looked up below must exist in the loaded layout and each cast must match
            // the item's real control type; a missing ID or a wrong type throws at that line and
            // leaves every later field null.
            log.Debug("Loading ZEDS_MSGDETAILNV screen items.");

            // The two data tables and the user data source are bound before the controls; the
            // loaders and handlers write to DTHDR and DTGrid only through these fields.
            dDTGrid = base.SboForm.DataSources.DataTables.Item(DATATABLE_DTGRID);
            dDTHDR = base.SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            uFolderDS = base.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);

            uFolderDS = base.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
            // Each control is fetched as an Item and its Specific object is cast to the typed
            // interface the handlers need, such as Grid for row selection or LinkedButton for the
            // links.
            itmB1KeyLbl = base.SboForm.Items.Item(STATICTEXT_B1KEYLBL);
            sB1KeyLbl = ((StaticText)(itmB1KeyLbl.Specific));
            itmTrnsLbl = base.SboForm.Items.Item(STATICTEXT_TRNSLBL);
            sTrnsLbl = ((StaticText)(itmTrnsLbl.Specific));
            itmTrnsTxt = base.SboForm.Items.Item(EDITTEXT_TRNSTXT);
            eTrnsTxt = ((EditText)(itmTrnsTxt.Specific));
            itm1 = base.SboForm.Items.Item(BUTTON_1);
            b1 = ((Button)(itm1.Specific));
            itm2 = base.SboForm.Items.Item(BUTTON_2);
            b2 = ((Button)(itm2.Specific));
            itmB1KeyTxt = base.SboForm.Items.Item(EDITTEXT_B1KEYTXT);
            eB1KeyTxt = ((EditText)(itmB1KeyTxt.Specific));
            itmB1ObjLbl = base.SboForm.Items.Item(STATICTEXT_B1OBJLBL);
            sB1ObjLbl = ((StaticText)(itmB1ObjLbl.Specific));
            itmB1ObjTxt = base.SboForm.Items.Item(EDITTEXT_B1OBJTXT);
            eB1ObjTxt = ((EditText)(itmB1ObjTxt.Specific));
            itmGrid = base.SboForm.Items.Item(GRID_GRID);
            gGrid = ((Grid)(itmGrid.Specific));
            itmFolderLbl = base.SboForm.Items.Item(STATICTEXT_FOLDERLBL);
            sFolderLbl = ((StaticText)(itmFolderLbl.Specific));
            itmFolderTxt = base.SboForm.Items.Item(EDITTEXT_FOLDERTXT);
            eFolderTxt = ((EditText)(itmFolderTxt.Specific));
            itmBRErrLbl = base.SboForm.Items.Item(STATICTEXT_BRERRLBL);
            sBRErrLbl = ((StaticText)(itmBRErrLbl.Specific));
            itmBRErrTxt = base.SboForm.Items.Item(EDITTEXT_BRERRTXT);
            eBRErrTxt = ((EditText)(itmBRErrTxt.Specific));
            itmWarLbl = base.SboForm.Items.Item(STATICTEXT_WARLBL);
            sWarLbl = ((StaticText)(itmWarLbl.Specific));
            itmWarTxt = base.SboForm.Items.Item(EDITTEXT_WARTXT);
            eWarTxt = ((EditText)(itmWarTxt.Specific));
            itmSysErrLbl = base.SboForm.Items.Item(STATICTEXT_SYSERRLBL);
            sSysErrLbl = ((StaticText)(itmSysErrLbl.Specific));
            itmWFlowLbl = base.SboForm.Items.Item(STATICTEXT_WFLOWLBL);
            sWFlowLbl = ((StaticText)(itmWFlowLbl.Specific));
            itmWFlowTxt = base.SboForm.Items.Item(EDITTEXT_WFLOWTXT);
            eWFlowTxt = ((EditText)(itmWFlowTxt.Specific));
            itmDateCLbl = base.SboForm.Items.Item(STATICTEXT_DATECLBL);
            sDateCLbl = ((StaticText)(itmDateCLbl.Specific));
            itmDateCTxt = base.SboForm.Items.Item(EDITTEXT_DATECTXT);
            eDateCTxt = ((EditText)(itmDateCTxt.Specific));
            itmSPSPoLbl = base.SboForm.Items.Item(STATICTEXT_SPSPOLBL);
            sSPSPoLbl = ((StaticText)(itmSPSPoLbl.Specific));
            itmSPSPoTxt = base.SboForm.Items.Item(EDITTEXT_SPSPOTXT);
            eSPSPoTxt = ((EditText)(itmSPSPoTxt.Specific));
            itmFileLbl = base.SboForm.Items.Item(STATICTEXT_FILELBL);
            sFileLbl = ((StaticText)(itmFileLbl.Specific));
            itmFileTxt = base.SboForm.Items.Item(EDITTEXT_FILETXT);
            eFileTxt = ((EditText)(itmFileTxt.Specific));
            itmDateMLbl = base.SboForm.Items.Item(STATICTEXT_DATEMLBL);
            sDateMLbl = ((StaticText)(itmDateMLbl.Specific));
            itmDateMTxt = base.SboForm.Items.Item(EDITTEXT_DATEMTXT);
            eDateMTxt = ((EditText)(itmDateMTxt.Specific));
            itmNextRLbl = base.SboForm.Items.Item(STATICTEXT_NEXTRLBL);
            sNextRLbl = ((StaticText)(itmNextRLbl.Specific));
            itmNextRTxt = base.SboForm.Items.Item(EDITTEXT_NEXTRTXT);
            eNextRTxt = ((EditText)(itmNextRTxt.Specific));
            itmSysErrTxt = base.SboForm.Items.Item(EDITTEXT_SYSERRTXT);
            eSysErrTxt = ((EditText)(itmSysErrTxt.Specific));
            // The three folder items; itm31 is clicked in PopulateControls, while a click on item
            // "33" is intercepted by the before-handler.
            itm31 = base.SboForm.Items.Item(FOLDER_31);
            f31 = ((Folder)(itm31.Specific));
            itm32 = base.SboForm.Items.Item(FOLDER_32);
            f32 = ((Folder)(itm32.Specific));
            itm33 = base.SboForm.Items.Item(FOLDER_33);
            f33 = ((Folder)(itm33.Specific));
            itmDetailsLbl = base.SboForm.Items.Item(STATICTEXT_DETAILSLBL);
            sDetailsLbl = ((StaticText)(itmDetailsLbl.Specific));
            itmDetailsTxt = base.SboForm.Items.Item(EDITTEXT_DETAILSTXT);
            eDetailsTxt = ((EditText)(itmDetailsTxt.Specific));
            itmSummLbl = base.SboForm.Items.Item(STATICTEXT_SUMMLBL);
            sSummLbl = ((StaticText)(itmSummLbl.Specific));
            itmSummTxt = base.SboForm.Items.Item(EDITTEXT_SUMMTXT);
            eSummTxt = ((EditText)(itmSummTxt.Specific));
            itmTypeLbl = base.SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = ((StaticText)(itmTypeLbl.Specific));
            itmTypeTxt = base.SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = ((EditText)(itmTypeTxt.Specific));
            itmRxmlTxt = base.SboForm.Items.Item(EDITTEXT_RXMLTXT);
            eRxmlTxt = ((EditText)(itmRxmlTxt.Specific));
            itmWLnk = base.SboForm.Items.Item(LINKEDBUTTON_WLNK);
            lWLnk = ((LinkedButton)(itmWLnk.Specific));
            itmB1Lnk = base.SboForm.Items.Item(LINKEDBUTTON_B1LNK);
            lB1Lnk = ((LinkedButton)(itmB1Lnk.Specific));
        }

        /// <summary>
        /// Release all resources
        /// </summary>
        private void Release()
        {
            // Each reference is released with Marshal.ReleaseComObject and then set to null, so a
            // field that was never bound, or was released by an earlier call, is skipped.
            log.Debug("Release ZEDS_MSGDETAILNV screen items.");

            // The data tables are released here too, so once a close has run nothing in this
            // object may write to DTHDR or DTGrid.
            if (dDTGrid != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTGrid); dDTGrid = null; }
            if (dDTHDR != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR); dDTHDR = null; }
            if (itmFolderDS != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderDS); itmFolderDS = null; }
            if (uFolderDS != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(uFolderDS); uFolderDS = null; }
            if (itmFolderDS != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderDS); itmFolderDS = null; }
            if (uFolderDS != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(uFolderDS); uFolderDS = null; }
            if (itmB1KeyLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmB1KeyLbl); itmB1KeyLbl = null; }
            if (sB1KeyLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sB1KeyLbl); sB1KeyLbl = null; }
            if (itmTrnsLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTrnsLbl); itmTrnsLbl = null; }
            if (sTrnsLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sTrnsLbl); sTrnsLbl = null; }
            if (itmTrnsTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTrnsTxt); itmTrnsTxt = null; }
            if (eTrnsTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eTrnsTxt); eTrnsTxt = null; }
            if (itm1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1); itm1 = null; }
            if (b1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b1); b1 = null; }
            if (itm2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2); itm2 = null; }
            if (b2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b2); b2 = null; }
            if (itmB1KeyTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmB1KeyTxt); itmB1KeyTxt = null; }
            if (eB1KeyTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eB1KeyTxt); eB1KeyTxt = null; }
            if (itmB1ObjLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmB1ObjLbl); itmB1ObjLbl = null; }
            if (sB1ObjLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sB1ObjLbl); sB1ObjLbl = null; }
            if (itmB1ObjTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmB1ObjTxt); itmB1ObjTxt = null; }
            if (eB1ObjTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eB1ObjTxt); eB1ObjTxt = null; }
            if (itmGrid != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmGrid); itmGrid = null; }
            if (gGrid != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(gGrid); gGrid = null; }
            if (itmFolderLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderLbl); itmFolderLbl = null; }
            if (sFolderLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sFolderLbl); sFolderLbl = null; }
            if (itmFolderTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderTxt); itmFolderTxt = null; }
            if (eFolderTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eFolderTxt); eFolderTxt = null; }
            if (itmBRErrLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmBRErrLbl); itmBRErrLbl = null; }
            if (sBRErrLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sBRErrLbl); sBRErrLbl = null; }
            if (itmBRErrTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmBRErrTxt); itmBRErrTxt = null; }
            if (eBRErrTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eBRErrTxt); eBRErrTxt = null; }
            if (itmWarLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWarLbl); itmWarLbl = null; }
            if (sWarLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sWarLbl); sWarLbl = null; }
            if (itmWarTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWarTxt); itmWarTxt = null; }
            if (eWarTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eWarTxt); eWarTxt = null; }
            if (itmSysErrLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSysErrLbl); itmSysErrLbl = null; }
            if (sSysErrLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sSysErrLbl); sSysErrLbl = null; }
            if (itmWFlowLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWFlowLbl); itmWFlowLbl = null; }
            if (sWFlowLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sWFlowLbl); sWFlowLbl = null; }
            if (itmWFlowTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWFlowTxt); itmWFlowTxt = null; }
            if (eWFlowTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eWFlowTxt); eWFlowTxt = null; }
            if (itmDateCLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDateCLbl); itmDateCLbl = null; }
            if (sDateCLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sDateCLbl); sDateCLbl = null; }
            if (itmDateCTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDateCTxt); itmDateCTxt = null; }
            if (eDateCTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eDateCTxt); eDateCTxt = null; }
            if (itmSPSPoLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSPSPoLbl); itmSPSPoLbl = null; }
            if (sSPSPoLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sSPSPoLbl); sSPSPoLbl = null; }
            if (itmSPSPoTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSPSPoTxt); itmSPSPoTxt = null; }
            if (eSPSPoTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eSPSPoTxt); eSPSPoTxt = null; }
            if (itmFileLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFileLbl); itmFileLbl = null; }
            if (sFileLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sFileLbl); sFileLbl = null; }
            if (itmFileTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFileTxt); itmFileTxt = null; }
            if (eFileTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eFileTxt); eFileTxt = null; }
            if (itmDateMLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDateMLbl); itmDateMLbl = null; }
            if (sDateMLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sDateMLbl); sDateMLbl = null; }
            if (itmDateMTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDateMTxt); itmDateMTxt = null; }
            if (eDateMTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eDateMTxt); eDateMTxt = null; }
            if (itmNextRLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNextRLbl); itmNextRLbl = null; }
            if (sNextRLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sNextRLbl); sNextRLbl = null; }
            if (itmNextRTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNextRTxt); itmNextRTxt = null; }
            if (eNextRTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eNextRTxt); eNextRTxt = null; }
            if (itmSysErrTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSysErrTxt); itmSysErrTxt = null; }
            if (eSysErrTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eSysErrTxt); eSysErrTxt = null; }
            if (itm31 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm31); itm31 = null; }
            if (f31 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(f31); f31 = null; }
            if (itm32 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm32); itm32 = null; }
            if (f32 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(f32); f32 = null; }
            if (itmDetailsLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDetailsLbl); itmDetailsLbl = null; }
            if (sDetailsLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sDetailsLbl); sDetailsLbl = null; }
            if (itmDetailsTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDetailsTxt); itmDetailsTxt = null; }
            if (eDetailsTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eDetailsTxt); eDetailsTxt = null; }
            if (itmSummLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSummLbl); itmSummLbl = null; }
            if (sSummLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sSummLbl); sSummLbl = null; }
            if (itmSummTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSummTxt); itmSummTxt = null; }
            if (eSummTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eSummTxt); eSummTxt = null; }
            if (itmTypeLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeLbl); itmTypeLbl = null; }
            if (sTypeLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sTypeLbl); sTypeLbl = null; }
            if (itmTypeTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeTxt); itmTypeTxt = null; }
            if (eTypeTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eTypeTxt); eTypeTxt = null; }
            if (itmRxmlTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRxmlTxt); itmRxmlTxt = null; }
            if (eRxmlTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eRxmlTxt); eRxmlTxt = null; }
            if (itmWLnk != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWLnk); itmWLnk = null; }
            if (lWLnk != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(lWLnk); lWLnk = null; }
            if (itmB1Lnk != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmB1Lnk); itmB1Lnk = null; }
            if (lB1Lnk != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(lB1Lnk); lB1Lnk = null; }
        }

        /// <summary>
        /// Handling exceptions in a specific way for this form
        /// </summary>
        /// <param name="Message">Message to be shown on the status bar</param>
        /// <param name="ex">Exception to be logged</param>
        private void HandleException(string Message, System.Exception ex)
        {
            // The exception is wrapped together with the message so the log keeps both; the text
            // built below is for the user.
            log.Error(new System.Exception(Message, ex));

            System.Text.StringBuilder Msg = new System.Text.StringBuilder();
            Msg.Append(Message);

            // The loop below appends the message of each exception in the chain. Example: Message
            // "Error on LoadHeader." with an exception "A" whose inner exception is "B" gives
            // "Error on LoadHeader.: A; B; ". With a null exception the text is just the message.
            if (ex != null)
                Msg.Append(": ");

            // Each pass moves to InnerException, so the loop stops after the innermost exception.
            while (ex != null)
            {
                Msg.Append(ex.Message);
                Msg.Append("; ");
                ex = ex.InnerException;
            }

            // The text is shown twice: briefly on the status bar and in a modal message box, which
            // blocks the calling handler until the user dismisses it.
            base.SBO_Application.StatusBar.SetText(Msg.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            base.SBO_Application.MessageBox(Msg.ToString());
        }

        #region Event Handling
        /// <summary>
        /// Routes the before-events: button presses and the folder 33 click go to their own
        /// handlers, whose return value becomes BubbleEvent, and every other event or item falls to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it through. On an exception the error is
        /// reported and BubbleEvent keeps the value it had on entry.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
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
                                // A false return cancels the press, so the client does not carry
                                // out the button's own action.
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case FOLDER_33:
                                // The handler returns false in both its paths, so the folder click
                                // is cancelled and only the XML editor opens.
                                BubbleEvent = FOLDER_33_PRESSED_EVENT_BEFORE(pVal);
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
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Routes the after-events: presses on the two buttons, the grid and the two linked buttons
        /// go to their handlers; a form close runs OnFormClose and then Release; anything else goes
        /// to HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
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
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case GRID_GRID:
                                BubbleEvent = GRID_GRID_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_B1LNK:
                                BubbleEvent = LINKEDBUTTON_B1LNK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_WLNK:
                                BubbleEvent = LINKEDBUTTON_WLNK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, while the item fields are still bound;
                        // once Release has nulled them nothing may use them.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }
        #endregion
        #region Event Methods

        /// <summary>
        /// Populate form controls
        /// </summary>
        /// <param name="strMessId"></param>
        public void PopulateControls(string strMessId)
        {
            // Fills the form for one message. The id is stored first because every query reads it,
            // and the DTHDR row is added before anything writes row 0. LoadHeader must run before
            // LoadBusinessRules, which builds its query from the B1Key, B1Obj, WFlow and File
            // values that LoadHeader stores. Both catch their own errors, so a failure in one does
            // not stop the other.
            log.Debug("Populating ZEDS_MSGDETAILNV controls.");

            SAPbobsCOM.Recordset oRSTemp = null;

            try
            {
                sMessageId = strMessId;
                // One row is added here; all later reads and writes use index 0. A second call
                // adds another row, but the code still addresses only row 0.
                dDTHDR.Rows.Add(1);
                // Selects folder "31" before the data is loaded.
                itm31.Click();
                LoadXML();

                LoadHeader();
                LoadBusinessRules();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (oRSTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSTemp);
            }
        }

        /// <summary>
        /// Default before-handler: lets any event that is not routed elsewhere continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Default after-handler, with the same effect for after-events.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Code to execute when <BUTTON_1> has been pressed
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns>false if event has to be chancelled</returns>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            try
            {
                // The edited XML is saved only in update mode; in other modes the press goes on
                // without a save. UpdateXML shows its own errors and does not rethrow, so the
                // press also goes on when the save fails.
                if (base.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UpdateXML();
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error pressing button", ex);
                return false;
            }
        }

        /// <summary>
        /// Code to execute when <BUTTON_1> has been pressed
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns>false if event has to be chancelled</returns>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");

            return true;
        }

        /// <summary>
        /// Code to execute when <BUTTON_X> has been pressed
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns>false if event has to be chancelled</returns>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");

            return true;
        }

        /// <summary>
        /// Code to execute when <BUTTON_X> has been pressed
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns>false if event has to be chancelled</returns>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");

            return true;
        }


        /// <summary>
        /// Copies the alert on the pressed grid row into the header's Details, Summ and Type fields
        /// so the detail edit fields show it. A negative row number is ignored. Example: a press on
        /// row 2 leaves only row 2 selected and copies DTGrid row 2 into DTHDR row 0.
        /// </summary>
        public bool GRID_GRID_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("GRID_GRID_PRESSED_EVENT_AFTER");

            if (pVal.Row > -1)
            {
                // Clearing first keeps exactly one row selected, matching the single set of header
                // fields.
                gGrid.Rows.SelectedRows.Clear();
                gGrid.Rows.SelectedRows.Add(pVal.Row);

                // The literal names "Details" and "Type" match both tables' column constants.
                dDTHDR.SetValue("Details", 0, dDTGrid.GetValue("Details", pVal.Row).ToString().Trim());
                dDTHDR.SetValue(DATACOLUMN_DTHDR_SUMM, 0, dDTGrid.GetValue(DATACOLUMN_DTGRID_SUMMARY, pVal.Row).ToString().Trim());
                dDTHDR.SetValue("Type", 0, dDTGrid.GetValue("Type", pVal.Row).ToString().Trim());
            }

            return true;
        }

        /// <summary>
        /// Code to execute when <LINKEDBUTTON_B1LNK> has been pressed
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns>false if event has to be chancelled</returns>
        public bool LINKEDBUTTON_B1LNK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Opens the SAP document behind this message. It turns the stored B1Key into a
            // document number with GetDocNumber, opens the form for the object type through its
            // menu, puts that form in find mode, enters the number and clicks the form's item "1".
            // Nothing opens when either value is empty or the type is not one of the four handled
            // here.
            log.Debug("LINKEDBUTTON_B1LNK_PRESSED_EVENT_AFTER");

            string sMenu = string.Empty;
            string sDocType = string.Empty;
            string sMessId = string.Empty;

            try
            {
                sDocType = dDTHDR.GetValue("B1Obj", 0).ToString().Trim();
                sMessId = GetDocNumber(dDTHDR.GetValue("B1Key", 0).ToString().Trim(), sDocType);

                if (sDocType.Trim() != "" && sMessId.Trim() != "")
                {
                    // Only these four object types have a menu here; any other type leaves the
                    // link without effect.
                    if (sDocType == "oOrders" || sDocType == "oDeliveryNotes" || sDocType == "oInvoices" || sDocType == "oPickLists")
                    {
                        if (sDocType == "oOrders")
                        {
                            sMenu = sMenuSO;
                        }
                        else if (sDocType == "oInvoices")
                        {
                            sMenu = sMenuInvoices;
                        }
                        else if (sDocType == "oPickLists")
                        {
                            sMenu = sMenuPickList;
                        }
                        else
                        {
                            sMenu = sMenuDelivery;
                        }

                        base.SBO_Application.ActivateMenuItem(sMenu);

                        // The newly opened form is taken to be the active one; if its TypeEx is
                        // not one of the four checked, it stays open without a search.
                        SAPbouiCOM.Form currentForm = base.SBO_Application.Forms.ActiveForm;

                        if (currentForm.TypeEx == "139" || currentForm.TypeEx == "140" || currentForm.TypeEx == "133" || currentForm.TypeEx == "85")
                        {
                            currentForm.Mode = BoFormMode.fm_FIND_MODE;
                            EditText etDocNum;
                            // The document number field has ID "6" on form type "85" and "8" on
                            // the other three.
                            if (currentForm.TypeEx == "85")
                            {
                                etDocNum = (EditText)currentForm.Items.Item("6").Specific;
                            }
                            else
                            {
                                etDocNum = (EditText)currentForm.Items.Item("8").Specific;
                            }
                            etDocNum.Value = sMessId;
                            // Clicking item "1" while in find mode runs the search for the number
                            // just entered.
                            currentForm.Items.Item("1").Click();
                        }
                    }
                }

                // Returns true even when nothing was opened; only an exception returns false.
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error on LINKEDBUTTON_B1LNK_PRESSED_EVENT_AFTER.", ex);
                return false;
            }
        }

        /// <summary>
        /// Code to execute when <LINKEDBUTTON_WLNK> has been pressed
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns>false if event has to be chancelled</returns>
        public bool LINKEDBUTTON_WLNK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Opens a new ZEDS_BATCHLOG form for the workflow batch ID in WFlow; an empty ID does
            // nothing. The new form gets an empty FormUID, and the batch ID is passed to its
            // PopulateControls.
            log.Debug("LINKEDBUTTON_WLNK_PRESSED_EVENT_AFTER");
            string sMessage = string.Empty;

            try
            {
                sMessage = dDTHDR.GetValue(DATACOLUMN_DTHDR_WFLOW, 0).ToString().Trim();

                if (sMessage != "")
                {
                    ZEDS_BATCHLOG oForm;
                    oForm = new ZEDS_BATCHLOG();
                    oForm.InitializeObject(m_ParentAddon, string.Empty);
                    oForm.PopulateControls(sMessage);
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error on LINKEDBUTTON_WLNK_PRESSED_EVENT_AFTER.", ex);
                return false;
            }
        }

        public bool FOLDER_33_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            // Opens the XML editor for the current message in place of switching to folder 33. The
            // editor is a Windows Forms dialog, so it is shown on a new thread set to STA, which
            // Windows Forms requires. ShowDialog then blocks that thread rather than the thread
            // handling this event.
            log.Debug("FOLDER_33_PRESSED_EVENT_BEFORE");

            try
            {
                // The editor receives this form, the company, the parent add-on and the message
                // id.
                ZEDS_WXML wZEDS_WXML = new ZEDS_WXML(this, SBO_Company, m_ParentAddon, sMessageId);

                // The lambda ignores its thread argument and asks for a top-most, maximized
                // window.
                System.Threading.Thread t = new System.Threading.Thread(x => LaunchBrowser(wZEDS_WXML, true, true));
                t.SetApartmentState(System.Threading.ApartmentState.STA);
                t.Start();

                return false;
            }
            catch (Exception ex)
            {
                HandleException("Error selecting XML Editor", ex);
                return false;
            }
        }

        /// <summary>
        /// Load the message header values
        /// </summary>
        private void LoadHeader()
        {
            // Fills the header fields from the message row joined with its folder row. The
            // transaction field gets the raw message id first, even if the query finds nothing.
            // Each returned row overwrites row 0, so with zero rows the other fields keep their
            // previous values and with several rows the last row wins.
            log.Debug("LoadHeader");

            System.Text.StringBuilder sQuery = new System.Text.StringBuilder();

            try
            {
                dDTHDR.SetValue(DATACOLUMN_DTHDR_TRNS, 0, sMessageId);
                // The column aliases in the query are the names read from each row below.
                sQuery.Append("SELECT T2.\"Name\" AS \"Folder\",\"SystemMessage\" AS \"SystemError\",\"WorkFlowBatchID\",\"B1ObjectType\",\"B1ObjectKey\",");
                sQuery.Append("\"DateCreated\",\"DateModified\",\"NextRetry\",\"MessageName\" AS \"FileName\" FROM \"zed_WorkFlowMessages\" T1 ");
                // QueryMessageId inserts only a parsed number or NULL, so no other text from
                // sMessageId reaches the statement.
                sQuery.Append("INNER JOIN \"zed_WorkFlowFolders\" T2 ON T1.\"WorkFlowFolder_Id\"=T2.\"Id\" WHERE T1.\"Id\"=" + QueryMessageId());

                WorkFlowMessage oLR = new WorkFlowMessage(base.SBO_Company);
                System.Data.DataTable dtQR = oLR.welnoTraDataTable(sQuery.ToString());

                foreach (System.Data.DataRow row in dtQR.Rows)
                {
                    // The folder name is aliased as "Folder", which matches the constant used as
                    // the row key here.
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_FOLDER, 0, row[DATACOLUMN_DTHDR_FOLDER].ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_SYSERR, 0, row["SystemError"].ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_WFLOW, 0, row["WorkFlowBatchID"].ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_B1OBJ, 0, row["B1ObjectType"].ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_B1KEY, 0, row["B1ObjectKey"].ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_DATEC, 0, row["DateCreated"].ToString());
                    // DateModified is shown only when its text differs from DateCreated; an
                    // unchanged record shows "n\a".
                    if (row["DateCreated"].ToString() != row["DateModified"].ToString())
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_DATEM, 0, row["DateModified"].ToString());
                    else
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_DATEM, 0, "n\\a");
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_NEXTR, 0, row["NextRetry"].ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_FILE, 0, row["FileName"].ToString());
                }

            }
            catch (Exception ex)
            {
                HandleException("Error on LoadHeader.", ex);
            }
        }

        /// <summary>
        /// Message id as a numeric literal for queries
        /// </summary>
        /// <returns></returns>
        private string QueryMessageId()
        {
            // Renders sMessageId as a number for use inside SQL. Examples: "42" gives "42"; " 42 "
            // also gives "42" because TryParse allows surrounding white space; "" or "4x" gives
            // "NULL", so the "Id"=NULL condition matches no row.
            long id;
            return long.TryParse(sMessageId, out id) ? id.ToString() : "NULL";
        }

        /// <summary>
        /// Looks up the NumAtCard value, or U_PONumber for "ZSPS_ASN", of the document whose key is
        /// in B1Key. The B1Obj type chooses the table, the SQL comes from a resource through
        /// QueryHelper, and the first row's value is returned trimmed; an empty string comes back
        /// when no row matches or the lookup fails.
        /// </summary>
        internal string GetSPSPO()
        {
            log.Debug("GetXML");
            SAPbobsCOM.Recordset oRSTemp = null;
            System.Text.StringBuilder sQuery = new System.Text.StringBuilder();
            string sTable = string.Empty;
            string sPO = "NumAtCard";
            string sValue = string.Empty;
            string sMessType = string.Empty;

            try
            {
                sMessType = dDTHDR.GetValue(DATACOLUMN_DTHDR_B1OBJ, 0).ToString().Trim();
                // Object type to table: "oDeliveryNotes" uses ODLN, "oOrders" ORDR, "oInvoices"
                // OINV and "ZSPS_ASN" @AZSPS_ASN, while "oPickLists" loads a resource query of its
                // own in place of a table name.
                switch (sMessType)
                {
                    case "oDeliveryNotes":
                        sTable = "ODLN";
                        break;
                    case "oOrders":
                        sTable = "ORDR";
                        break;
                    case "ZSPS_ASN":
                        sTable = "@AZSPS_ASN";
                        sPO = "U_PONumber";
                        break;
                    case "oInvoices":
                        sTable = "OINV";
                        break;
                    case "oPickLists":
                        // The flag picks the HANA form of the resource query when the company
                        // database runs on HANA.
                        sQuery.Append(QueryHelper.GetResourceQuery("ZEDS_WXML_GetSPSPO_OPKL", base.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));
                        break;
                }

                oRSTemp = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                if (sMessType == "oPickLists")
                {
                    // The pick-list query takes only the key, as format argument {0}; doubling
                    // single quotes, e.g. O'1 to O''1, keeps the key inside a quoted SQL literal.
                    oRSTemp.DoQuery(string.Format(sQuery.ToString(), dDTHDR.GetValue(DATACOLUMN_DTHDR_B1KEY, 0).ToString().Trim().Replace("'", "''")));
                }
                else
                {
                    sQuery.Append(QueryHelper.GetResourceQuery("ZEDS_WXML_GetSPSPO", base.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));
                    // Format arguments {0}, {1} and {2} are the column name, the table name and
                    // the escaped key.
                    oRSTemp.DoQuery(string.Format(sQuery.ToString(), sPO, sTable, dDTHDR.GetValue(DATACOLUMN_DTHDR_B1KEY, 0).ToString().Trim().Replace("'", "''")));
                }

                if (oRSTemp.RecordCount > 0)
                {
                    oRSTemp.MoveFirst();
                    // The value is read by the column name held in sPO, so the pick-list query
                    // must also return a column named NumAtCard.
                    sValue = oRSTemp.Fields.Item(sPO).Value.ToString().Trim();
                }
                return sValue;
            }
            catch (Exception ex)
            {
                HandleException("Error on GetXML.", ex);
                return sValue;
            }
            finally
            {
                if (oRSTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSTemp);
            }
        }

        /// <summary>
        /// Load XML document
        /// </summary>
        public void LoadXML()
        {
            // Reads the raw XML, indents it and stores the result in the Rxml column shown by
            // RxmlTxt. When no row matches, GetXML's result is empty; IndentXMLString cannot parse
            // that, reports the error and returns an empty string, so Rxml ends up empty.
            string sXML = GetXML();

            if (sXML.Trim() != null)
            {
                // The column is blanked before the indented text is written into it.
                dDTHDR.SetValue(DATACOLUMN_DTHDR_RXML, 0, "");
                string sIndentXML = IndentXMLString(sXML);
                string sTest = eRxmlTxt.DataBind.ToString();
                dDTHDR.SetValue(DATACOLUMN_DTHDR_RXML, 0, sIndentXML);
            }
        }

        /// <summary>
        /// Gets XML document from WorkFlowMessages
        /// </summary>
        /// <returns></returns>
        internal string GetXML()
        {
            // Reads MessageXML for the current id, cast to Text in the query, through
            // WorkFlowMessage.QueryMessageTable; on an exception the error is shown and an empty
            // string is returned.
            log.Debug("GetXML");

            string sXML = string.Empty;
            string sQuery = string.Empty;

            try
            {
                sQuery = "SELECT CAST(\"MessageXML\" AS Text) AS \"MessageXML\" FROM \"zed_WorkFlowMessages\" WHERE \"Id\"=" + QueryMessageId();
                WorkFlowMessage oLR = new WorkFlowMessage(base.SBO_Company);

                sXML = oLR.QueryMessageTable(sQuery, "MessageXML");
                return sXML;

            }
            catch (Exception ex)
            {
                HandleException("Error on GetXML.", ex);
                return sXML;
            }
        }

        /// <summary>
        /// Create new line in XML document Text 
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        internal string IndentXMLString(string xml)
        {
            // Parses the XML and writes it out again with indented formatting as UTF-16 into an
            // in-memory stream, then reads the stream back as a string. Invalid or empty input is
            // reported and gives an empty string.
            log.Debug("IndentXMLString");

            string temp = string.Empty;

            MemoryStream mStream = new MemoryStream();
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(mStream, System.Text.Encoding.Unicode);
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();

            try
            {
                // Load the XmlDocument with the XML.
                document.LoadXml(xml);

                writer.Formatting = System.Xml.Formatting.Indented;

                // Write the XML into a formatting XmlTextWriter
                document.WriteContentTo(writer);
                // Flush pushes the writer's buffered output into the stream before it is read.
                writer.Flush();

                // Writing leaves the stream position at the end, so without this rewind ReadToEnd
                // would return an empty string.
                mStream.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(mStream);

                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                HandleException("Error on IndentXMLString.", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Get Business Rules Execution Results
        /// </summary>
        private void LoadBusinessRules()
        {
            // Loads the rules-engine result for this message. It takes B1Key, B1Obj, WFlow and
            // File from the header row, so LoadHeader must have run first, fills them into the
            // "MDetailFromDoc" query and passes the decoded Details text of the first returned row
            // to LoadGridBR. With no row or empty Details, the grid and the error and warning
            // counts stay unchanged.
            log.Debug("LoadBusinessRules");

            string sQuery = string.Empty;
            string sDocEntry = dDTHDR.GetValue(DATACOLUMN_DTHDR_B1KEY, 0).ToString().Trim();
            string sDocType = dDTHDR.GetValue(DATACOLUMN_DTHDR_B1OBJ, 0).ToString().Trim();
            string sBatchID = dDTHDR.GetValue(DATACOLUMN_DTHDR_WFLOW, 0).ToString().Trim();
            string sFileName = dDTHDR.GetValue(DATACOLUMN_DTHDR_FILE, 0).ToString().Trim();

            string sBrule = string.Empty;
            SAPbobsCOM.Recordset oRSTemp = null;

            try
            {
                sQuery = QueryHelper.GetQuery("B1WebAPI", "MDetailFromDoc", base.SBO_Company);
                // Replace substitutes every occurrence of the placeholder; single quotes are
                // doubled so each value stays inside the query's literals, e.g. a file name
                // it's.xml becomes it''s.xml.
                sQuery = sQuery.Replace("[%DocEntry%]", sDocEntry.Replace("'", "''"));
                sQuery = sQuery.Replace("[%DocType%]", sDocType.Replace("'", "''"));
                sQuery = sQuery.Replace("[%BatchID%]", sBatchID.Replace("'", "''"));
                sQuery = sQuery.Replace("[%FileName%]", sFileName.Replace("'", "''"));

                oRSTemp = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRSTemp.DoQuery(sQuery);

                if (oRSTemp.RecordCount > 0)
                {
                    oRSTemp.MoveFirst();

                    if (oRSTemp.Fields.Item("Details").Value.ToString().Trim() != "")
                    {
                        // Auto selection mode is set only when there are results to show.
                        gGrid.SelectionMode = BoMatrixSelect.ms_Auto;
                        // The stored Details text is decoded with XMLUtility.Decode before
                        // LoadGridBR deserializes it.
                        LoadGridBR(XMLUtility.Decode(oRSTemp.Fields.Item("Details").Value.ToString().Trim()));
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading Business Rules Results", ex);
            }
            finally
            {
                // The recordset is released in finally whether or not the query succeeded.
                if (oRSTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSTemp);
            }
        }

        /// <summary>
        /// Populate Business Rules grid
        /// </summary>
        /// <param name="xml"></param>
        private void LoadGridBR(string xml)
        {
            // Deserializes the rules-engine Details XML, stores its error and warning counts in
            // BRErr and War, adds one DTGrid row per alert and shows the first alert in the header
            // fields. The form is frozen while this runs and unfrozen in finally, so it is
            // unfrozen even after an exception.
            log.Debug("LoadGridBR");

            try
            {
                base.SboForm.Freeze(true);
                B1WebAPI.WorkFlow.Common.RulesEngine.Result.Details brD = new B1WebAPI.WorkFlow.Common.RulesEngine.Result.Details();
                // The XML must match the serialized shape of the Details type; otherwise
                // Deserialize throws and the error is shown before any count or row is written.
                System.Xml.Serialization.XmlSerializer oXML = new System.Xml.Serialization.XmlSerializer(typeof(B1WebAPI.WorkFlow.Common.RulesEngine.Result.Details));

                using (StringReader sReader = new StringReader(xml))
                {
                    brD = (B1WebAPI.WorkFlow.Common.RulesEngine.Result.Details)oXML.Deserialize(sReader);
                    // The counts come from the Details object's ErrorCount and WarningsCount
                    // methods and are stored as text.
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_BRERR, 0, brD.ErrorCount().ToString());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_WAR, 0, brD.WarningsCount().ToString());

                    foreach (B1WebAPI.WorkFlow.Common.RulesEngine.Result.Alert oRes in brD.Alerts)
                    {
                        dDTGrid.Rows.Add(1);
                        // Rows.Count - 1 is the row just added. Example: with three alerts the new
                        // rows are 0, 1 and 2, each holding that alert's Message, Details and
                        // AlertType text.
                        dDTGrid.SetValue(DATACOLUMN_DTGRID_SUMMARY, dDTGrid.Rows.Count - 1, oRes.Message);
                        dDTGrid.SetValue(DATACOLUMN_DTGRID_DETAILS, dDTGrid.Rows.Count - 1, oRes.Details);
                        dDTGrid.SetValue(DATACOLUMN_DTGRID_TYPE, dDTGrid.Rows.Count - 1, oRes.AlertType.ToString());
                    }

                    // Row 0 is selected and copied the same way a grid press copies a row, so the
                    // detail fields start on the first alert.
                    if (dDTGrid.Rows.Count > 0)
                    {
                        gGrid.Rows.SelectedRows.Add(0);
                        dDTHDR.SetValue("Details", 0, dDTGrid.GetValue("Details", 0).ToString().Trim());
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_SUMM, 0, dDTGrid.GetValue(DATACOLUMN_DTGRID_SUMMARY, 0).ToString().Trim());
                        dDTHDR.SetValue("Type", 0, dDTGrid.GetValue("Type", 0).ToString().Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading grid", ex);
            }
            finally
            {
                base.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Update XML tag <MessageXML> with contents in the 'Rxml' edit control
        /// </summary>
        private void UpdateXML()
        {
            // Writes the text of RxmlTxt back to MessageXML for the current id. Single quotes are
            // doubled so the text stays one SQL literal; for example <a b='1'/> is embedded as '<a
            // b=''1''/>'. HANA companies go through WorkFlowMessage.UpdateXMLMessage, all others
            // through a Recordset. For an id that does not parse, the condition is "Id"=NULL and
            // no row changes. Errors are shown, not rethrown.
            log.Debug("UpdateXML");

            string sQuery = string.Empty;
            string sXML = string.Empty;
            string sMessId = string.Empty;
            SAPbobsCOM.Recordset oRSTemp = null;

            try
            {
                // Read from the edit control's current value, which includes the user's unsaved
                // edits.
                sXML = eRxmlTxt.Value;
                sXML = sXML.Replace("'", "''");
                sQuery = "UPDATE \"zed_WorkFlowMessages\" SET \"MessageXML\" ='" + sXML + "' WHERE \"Id\"=" + QueryMessageId();
                if (base.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB)
                {
                    WorkFlowMessage oWF = new WorkFlowMessage(SBO_Company);
                    oWF.UpdateXMLMessage(sQuery);
                }
                else
                {
                    oRSTemp = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                    oRSTemp.DoQuery(sQuery);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error updating XML", ex);
            }
            finally
            {
                if (oRSTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSTemp);
            }
        }

        /// <summary>
        /// Get Document Number
        /// </summary>
        /// <param name="sDocEntry"></param>
        /// <param name="sDocType"></param>
        private string GetDocNumber(string sDocEntry, string sDocType)
        {
            // Turns a document's DocEntry into its DocNum by querying the table chosen from the
            // object type: ORDR, OINV, OPKL, ODLN or @ZEDS_ASN. The key is compared as a quoted
            // string with single quotes doubled, and a null key is treated as empty. Returns the
            // first row's DocNum, or an empty string when no row matches or the query fails.
            log.Debug("GetDocNumber");

            SAPbobsCOM.Recordset oRSTemp = null;
            string sDocNum = "";
            string sTable = "";

            try
            {
                if (sDocType == "oOrders")
                {
                    sTable = "ORDR";
                }
                else if (sDocType == "oInvoices")
                {
                    sTable = "OINV";
                }
                else if (sDocType == "oPickLists")
                {
                    sTable = "OPKL";
                }
                else if (sDocType == "oDeliveryNotes")
                {
                    sTable = "ODLN";
                }
                else if (sDocType == "ZEDS_ASN")
                {
                    sTable = "@ZEDS_ASN";
                }

                oRSTemp = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRSTemp.DoQuery("SELECT \"DocNum\" FROM \"" + sTable + "\" WHERE \"DocEntry\"='" + (sDocEntry ?? "").Replace("'", "''") + "'");

                if (oRSTemp.RecordCount > 0)
                {
                    oRSTemp.MoveFirst();
                    sDocNum = oRSTemp.Fields.Item("DocNum").Value.ToString();
                }

                return sDocNum;
            }
            catch (Exception ex)
            {
                HandleException("Error getting document number", ex);
                return sDocNum;
            }
            finally
            {
                if (oRSTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSTemp);
            }
        }

        /// <summary>
        /// Launches XML Editor Form
        /// </summary>
        /// <param name="currentForm"></param>
        /// <param name="topMost"></param>
        /// <param name="maximize"></param>
        private void LaunchBrowser(System.Windows.Forms.Form currentForm, bool topMost, bool maximize)
        {
            // Shows the editor window as a modal dialog on the calling thread, which on the folder
            // 33 path is the STA worker thread. It goes ahead only when at least one process named
            // "SAP Business One" is running, and uses the main window of the first one found.
            log.Debug(System.DateTime.Now.ToString().Trim() + ":" + System.DateTime.Now.Millisecond.ToString().Trim() + " Create XML Editor - LaunchBrowser()");
            try
            {
                System.Diagnostics.Process[] b1Processes = System.Diagnostics.Process.GetProcessesByName("SAP Business One");

                // With no such process, nothing is shown and nothing is reported.
                if (b1Processes.Length != 0)
                {
                    log.Debug(System.DateTime.Now.ToString().Trim() + ":" + System.DateTime.Now.Millisecond.ToString().Trim() + " Create XML Editor - Create Windows Form()");
                    // B1Window wraps the client's main window handle so it can act as the dialog's
                    // owner.
                    melreTro.v33ParentSboAddOn.B1Window winSAP = new melreTro.v33ParentSboAddOn.B1Window(b1Processes[0].MainWindowHandle);
                    if (topMost) currentForm.TopMost = true;
                    if (maximize)
                    {
                        currentForm.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                        // The maximized path calls ShowDialog without an owner, so winSAP is used
                        // only when maximize is false.
                        currentForm.ShowDialog();
                    }
                    else
                    {
                        currentForm.ShowDialog(winSAP);
                    }
                    // ShowDialog returns only when the dialog closes, so Select runs after the
                    // user has closed the editor.
                    currentForm.Select();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the status bar, logged and shown again in a message box.
                base.SBO_Application.StatusBar.SetText("An error has occured while processing the request. (" + ex.Message + ")", BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
                log.Error("Exception handling LaunchBrowser - XML Editor Form", ex);
                base.SBO_Application.MessageBox("Exception handling LaunchBrowser - XML Editor Form of type " + ex.GetType().ToString() + ": " + ex.Message);
            }
        }

        private void OnFormClose()
        {
            // Only logs; it runs just before Release when the form closes.
            log.Debug("OnFormClose");
        }
        #endregion
    }
}
