/*
 * Maintains the web portal roles of each application in a modal SAP Business One form, reading and
 * writing user-defined tables through the DI API. Opening the form binds the role matrix to a data
 * table and fills the application combo from the applications table. Picking an application runs
 * SetRoles, which reloads the matrix for that application. The add button opens a separate
 * new-role form whose callback validates the name, inserts a row inside a transaction and
 * refreshes the matrix. The delete button checks usage, asks for confirmation and deletes inside a
 * transaction. Each change commits at once, so OK and Cancel only close the form, and closing
 * releases the COM objects held in fields.
 */
using System;
using SAPbouiCOM;
using melreTro;
using SAPbobsCOM;
using System.Text;
using melriNex.Helpers;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace melriNex.Forms
{
    public class welnoTra_WebRoles : melreTro.v33ParentSboForm
    {
        public welnoTra_WebRoles()
        { }

        /// <summary>
        /// The logger is named after the declaring type, so log output from this form can be
        /// filtered by its full class name.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Variable Declarations
        public const string FORM_ID = "ZEDS_WebRolesSetup";

        /// <summary>
        /// Item, data source and column IDs below are looked up by string through SboForm, so each
        /// must match a UID in the form definition or the lookup in LoadScreen throws.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_APP = "App";

        /// <summary>
        /// Data table behind the role matrix. SetRoles fills it with a query whose column aliases
        /// are the three DATACOLUMN_DTWROLES names, in the same order as the matrix columns.
        /// </summary>
        private const string DATATABLE_DTWROLES = "DTWRoles";
        private const string DATACOLUMN_DTWROLES_BLANK = "Blank";
        private const string DATACOLUMN_DTWROLES_ROLENAME = "RoleName";
        private const string DATACOLUMN_DTWROLES_SYSTEM = "System";

        /// <summary>
        /// Holds the Code of the application picked in the combo; the combo is bound to it in
        /// PopulateControls, and its value is the filter for listing, adding and deleting roles.
        /// </summary>
        private const string USERDATASOURCE_DSAPP = "DSApp";

        private const string STATICTEXT_APPLBL = "AppLbl";
        
        private const string COMBOBOX_APPCMB = "AppCmb";
        
        private const string BUTTON_ADDBTN = "AddBtn";

        private const string BUTTON_DELBTN = "DelBtn";

        private const string MATRIX_ROLESMTX = "RolesMtx";
        /// <summary>
        /// The matrix columns are bound by position in PopulateControls, not by these names, so
        /// column order in the matrix must follow the data table's column order.
        /// </summary>
        private const string MATRIXCOLUMN_ROLESMTX_BLANK = "Blank";
        private const string MATRIXCOLUMN_ROLESMTX_ROLENAME = "RoleName";
        private const string MATRIXCOLUMN_ROLESMTX_SYSTEM = "System";
        
        private const string BUTTON_OK = "Ok";

        private const string BUTTON_CANCEL = "Cancel";

        /// <summary>
        /// These COM wrappers are fetched once in LoadScreen and reused by every handler until
        /// Release drops them on form close.
        /// </summary>
        private DataTable dDTHDR;
        private DataTable dDTWRoles;

        private Item itmDSApp;
        private UserDataSource uDSApp;

        private Item itmAppLbl;
        private StaticText sAppLbl;

        private Item itmAppCmb;
        private ComboBox cAppCmb;

        private Item itmAddBtn;
        private Button bAddBtn;

        private Item itmDelBtn;
        private Button bDelBtn;

        private Item itmRolesMtx;
        private Matrix mRolesMtx;

        private Item itmOk;
        private Button bOk;

        private Item itmCancel;
        private Button bCancel;

        /// <summary>
        /// Field names on the portal user roles table: the application a role belongs to and a Y/N
        /// flag marking system roles, which cannot be deleted.
        /// </summary>
        private const string UDF_PUR_APPLICATION_ID = "U_ApplicationID";
        private const string UDF_SEQ_NEXT_KEY = "U_zed_NextKeyVal";
        private const string UDF_UDT_TABLENAME = "U_zed_UDTTableName";
        private const string UDF_SYSTEMROLE = "U_SystemRole";
        #endregion

        #region Initialize and Load

        /// <summary>
        /// Entry point called by the add-on to open the form. FormXMLFile is set before the base
        /// InitializeObject call so it is in place when that call runs with the modal form type.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_WebRoles Form.");
            FormXMLFile = "ZEDS_WebRoles";

            this.InitializeObject(ParentAddOn, enSboFormTypes.SBO_FORM_TYPE_MODAL, FormUID);

            var addOnName = GetType().Namespace;
            // Strips the 6-character ".Forms" segment, so a namespace of "melriNex.Forms" gives
            // "melriNex". The form is registered under "UniqueID;melriNex", and this key is how
            // events are routed back to this instance.
            addOnName = addOnName.Remove(addOnName.IndexOf(".Forms"), 6);
            // Registration uses SboForm.UniqueID, so it has to follow the base call that sets up
            // SboForm; LoadScreen then runs last because it reads items from that form.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + addOnName, this);

            LoadScreen();
        }
        
        /// <summary>
        /// Resolves each data table, data source and item by UID and casts its Specific object to
        /// the control type. A UID missing from the form throws here, before PopulateControls runs.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_WebRoles screen items.");
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            dDTWRoles = SboForm.DataSources.DataTables.Item(DATATABLE_DTWROLES);

            uDSApp = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSAPP);

            itmAppLbl = SboForm.Items.Item(STATICTEXT_APPLBL);
            sAppLbl = (StaticText)itmAppLbl.Specific;
            
            itmAppCmb = SboForm.Items.Item(COMBOBOX_APPCMB);
            cAppCmb = (ComboBox)itmAppCmb.Specific;

            itmAddBtn = SboForm.Items.Item(BUTTON_ADDBTN);
            bAddBtn = (Button)itmAddBtn.Specific;

            itmDelBtn = SboForm.Items.Item(BUTTON_DELBTN);
            bDelBtn = (Button)itmDelBtn.Specific;

            itmRolesMtx = SboForm.Items.Item(MATRIX_ROLESMTX);
            mRolesMtx = (Matrix)itmRolesMtx.Specific;

            itmOk = SboForm.Items.Item(BUTTON_OK);
            bOk = (Button)itmOk.Specific;

            itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
            bCancel = (Button)itmCancel.Specific;

            PopulateControls();
        }
        /// <summary>
        /// Frees each COM wrapper held in a field and sets it to null, so a second call skips
        /// anything already released and later code cannot use a freed object. Called from the
        /// form-close event after OnFormClose.
        /// </summary>
        private void Release()
        {
			log.Debug("Release welnoTra_WebRoles screen items.");
			if (dDTHDR != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }
            if (dDTWRoles != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTWRoles);
                dDTWRoles = null;
            }

            if (itmDSApp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDSApp);
                itmDSApp = null;
            }
            if (uDSApp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uDSApp);
                uDSApp = null;
            }

            if (itmAppLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAppLbl);
                itmAppLbl = null;
            }
            if (sAppLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sAppLbl);
                sAppLbl = null;
            }

            if (itmAppCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAppCmb);
                itmAppCmb = null;
            }
            if (cAppCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cAppCmb);
                cAppCmb = null;
            }

            if (itmAddBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddBtn);
                itmAddBtn = null;
            }
            if (bAddBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddBtn);
                bAddBtn = null;
            }

            if (itmDelBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelBtn);
                itmDelBtn = null;
            }
            if (bDelBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelBtn);
                bDelBtn = null;
            }

            if (itmRolesMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRolesMtx);
                itmRolesMtx = null;
            }
            if (mRolesMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mRolesMtx);
                mRolesMtx = null;
            }

            if (itmOk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmOk);
                itmOk = null;
            }
            if (bOk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bOk);
                bOk = null;
            }

            if (itmCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCancel);
                itmCancel = null;
            }
            if (bCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bCancel);
                bCancel = null;
            }


        }
        /// <summary>
        /// Logs the error with the original exception as inner, then shows the message plus the
        /// whole inner-exception chain in the status bar and a modal box. For a message "Error
        /// populating form" with an exception "A" wrapping "B", the text is "Error populating form:
        /// A; B; ". With a null exception only the message is shown.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            var errMsg = new StringBuilder();
            errMsg.Append(Message);
            if (ex != null) errMsg.Append(": ");
            while (ex != null)
            {
                errMsg.Append(ex.Message);
                errMsg.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(errMsg.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(errMsg.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal: O'Brien
        /// becomes O''Brien. A null input gives null, which StringBuilder.Append adds as nothing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Table names are built through UDTComplianceHelper on every access rather than cached.
        /// The queries add the "@" prefix and double quotes around the result.
        /// </summary>
        private string UDT_PORTAL_APPS { get { return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALAPPS"); } }
        private string UDT_PORTAL_USER_ROLES { get { return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLES"); } }
        private string UDT_Z_UDT_SEQUENCER { get { return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("Z_UDT_SEQUENCER"); } }
        private string UDT_PORTAL_USER_ROLE_MATRIX { get { return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLEMTX"); } }

        /// <summary>
        /// Sets button images from a Resources folder next to the executing assembly, binds
        /// controls and loads the application list. Any failure is reported through HandleException
        /// and the form stays open; the recordset is released in finally either way.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating welnoTra_WebRoles controls.");
            Recordset oRst = null;
            try
            {
                var sFormPath = Assembly.GetExecutingAssembly().Location;
                sFormPath = System.IO.Path.GetDirectoryName(sFormPath);
                bAddBtn.Image = sFormPath + "\\Resources\\plus.png";
                bDelBtn.Image = sFormPath + "\\Resources\\minus.png";

                // Binding the combo to the user data source means the selected Code, not the
                // displayed Name, ends up in uDSApp.Value.
                cAppCmb.DataBind.SetBound(true, "", USERDATASOURCE_DSAPP);

                // Binds matrix column i to data table column i, taking the count from the matrix,
                // so the data table needs at least as many columns as the matrix, in matching
                // order.
                for (int intX = 0; intX < mRolesMtx.Columns.Count; intX++)
                {
                    Column oColumn = mRolesMtx.Columns.Item(intX);
                    oColumn.DataBind.Bind(dDTWRoles.UniqueID, dDTWRoles.Columns.Item(intX).Name);
                    oColumn.Visible = true;
                }

                var oString = new System.Text.StringBuilder();
                oString.Append("SELECT \"Code\", \"Name\" FROM \"@");
                oString.Append(UDT_PORTAL_APPS);
                oString.Append("\" ORDER BY \"Name\"");

                oRst = GetNewRecordSet();
                oRst.DoQuery(oString.ToString());
                oRst.MoveFirst();
                while (!oRst.EoF)
                {
                    // Each application becomes a combo entry with Code as value and Name as
                    // description; with DisplayDesc set, the user sees names sorted alphabetically
                    // by the query.
                    var sCode = oRst.Fields.Item("Code").Value.ToString();
                    var sName = oRst.Fields.Item("Name").Value.ToString();
                    cAppCmb.ValidValues.Add(sCode, sName);
                    oRst.MoveNext();
                }
                itmAppCmb.DisplayDesc = true;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (oRst != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRst);
            }
        }

        /// <summary>
        /// Reloads the matrix with the roles of the application held in uDSApp. The query builds a
        /// constant empty Blank column plus RoleName and System, aliased to the data table's column
        /// names so the position-based matrix binding lines up.
        /// </summary>
        private void SetRoles()
        {
            log.Debug("SetRoles");
            if (uDSApp.Value != null)
            {
                var appName = cAppCmb.Selected.Value;
                var oString = new StringBuilder();

                oString.Append("SELECT '' AS ");
                oString.Append("\"");
                oString.Append(DATACOLUMN_DTWROLES_BLANK);
                oString.Append("\"");

                oString.Append(", ");

                oString.Append("\"Name\" AS ");
                oString.Append("\"");
                oString.Append(DATACOLUMN_DTWROLES_ROLENAME);
                oString.Append("\"");

                oString.Append(", ");

                oString.Append("\"U_SystemRole\" AS ");
                oString.Append("\"");
                oString.Append(DATACOLUMN_DTWROLES_SYSTEM);
                oString.Append("\"");

                oString.Append(" FROM \"@");
                oString.Append(UDT_PORTAL_USER_ROLES);
                oString.Append("\" ");
                oString.Append("WHERE \"");
                oString.Append(UDF_PUR_APPLICATION_ID);
                oString.Append("\" = '");
                oString.Append(EscapeSql(uDSApp.Value));
                oString.Append("' ");
                // On HANA the names are sorted on their lower-case form, so "admin" and "Admin"
                // sort together; on other servers the order follows the database collation.
                if (SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                {
                    oString.Append(" order by Lower(\"Name\")");
                }
                else
                {
                    oString.Append(" order by \"Name\"");
                }
                dDTWRoles.ExecuteQuery(oString.ToString());
                // LoadFromDataSource copies the freshly queried data table into the matrix;
                // without it the grid would keep showing the previous application's roles.
                mRolesMtx.LoadFromDataSource();
            }
        }
        /// <summary>
        /// Deletes one selected, non-system role after checking usage and asking for confirmation.
        /// Exactly one selected row is required; zero or several stop with a message before any
        /// database work.
        /// </summary>
        private void RemoveSelectedRole()
        {
            log.Debug("RemoveSelectedRole");
            List<int> lSelectedRows = new List<int>();
            // Matrix rows are 1-based, so the loop runs from 1 to RowCount inclusive.
            for (int x = 1; x <= mRolesMtx.RowCount; x++)
                if (mRolesMtx.IsRowSelected(x))
                    lSelectedRows.Add(x);

            if (lSelectedRows.Count == 0)
            {
                dorneNoMenuOption.ShowMessage("You must select a role to delete.");
                return;
            }

            if (lSelectedRows.Count > 1)
            {
                dorneNoMenuOption.ShowMessage("You can only delete one role at a time.");
                return;
            }

            // Flushing first makes the data table match what the matrix shows before the cells are
            // read.
            mRolesMtx.FlushToDataSource();

            var iSelectedRow = lSelectedRows.ToArray()[0];

            // Matrix row numbers are 1-based and data table cells 0-based, so selected row 3 reads
            // cell 2.
            var strRoleToDelete = dDTWRoles.Columns.Item("RoleName").Cells.Item(iSelectedRow - 1).Value.ToString();
            var strSystemRole = dDTWRoles.Columns.Item("System").Cells.Item(iSelectedRow - 1).Value.ToString();

            if (strSystemRole == "Y")
            {
                dorneNoMenuOption.ShowMessage("System roles are required roles for their application and cannot be deleted.");
                return;
            }

            // Adds the number of OHEM rows and OCPR rows whose U_v33_B1WebRoles text contains the
            // role name anywhere: 2 matching OHEM rows and 1 matching OCPR row give 3. Any total
            // above zero blocks the deletion.
            var sRolesInUse = "RolesInUse";
            var sbQuery = new StringBuilder();
            sbQuery.Append("SELECT SUM(RoleCount) as ");
            sbQuery.Append(sRolesInUse);
            sbQuery.Append(" FROM ( ");
            sbQuery.Append("SELECT COUNT(*) AS RoleCount ");
            sbQuery.Append("FROM OHEM ");
            sbQuery.Append("WHERE \"U_v33_B1WebRoles\" like '%");
            sbQuery.Append(EscapeSql(strRoleToDelete));
            sbQuery.Append("%' ");
            sbQuery.Append("UNION ALL ");
            sbQuery.Append("SELECT COUNT(*) AS RoleCount ");
            sbQuery.Append("FROM OCPR ");
            sbQuery.Append("WHERE \"U_v33_B1WebRoles\" like '%");
            sbQuery.Append(EscapeSql(strRoleToDelete));
            sbQuery.Append("%' ");
            sbQuery.Append(") AS RoleCount ");

            Recordset oRst = null;

            try
            {
                oRst = GetNewRecordSet();
                oRst.DoQuery(sbQuery.ToString());
                oRst.MoveFirst();
                if (!oRst.EoF)
                {
                    var res = oRst.Fields.Item(sRolesInUse).Value.ToString();
                    int rolesInUse = 0;
                    // A non-numeric or null SUM fails TryParse and counts as not in use, so the
                    // deletion carries on.
                    if (int.TryParse(res, out rolesInUse) && rolesInUse > 0)
                    {
                        string sMessage = String.Format("This role is currently assigned to {0} user(s).  Please remove the role from these before deleting", rolesInUse);
                        dorneNoMenuOption.ShowMessage(sMessage);
                        return;
                    }
                }
                // Resetting Length reuses the builder for the next query; without it the new SQL
                // would be appended to the old text.
                sbQuery.Length = 0;

                var sMenuRoleCount = "MenuRoleCount";

                // Counts menu-matrix rows linked to roles of this name, joining the role Code to
                // the matrix U_RoleName field.
                sbQuery.Append("SELECT Count(*) as ");
                sbQuery.Append(sMenuRoleCount);
                sbQuery.Append(" FROM \"@");
                sbQuery.Append(UDT_PORTAL_USER_ROLES);
                sbQuery.Append("\" ur ");
                sbQuery.Append("JOIN \"@");
                sbQuery.Append(UDT_PORTAL_USER_ROLE_MATRIX);
                sbQuery.Append("\" rm on Ur.\"Code\" = rm.\"U_RoleName\" ");
                sbQuery.Append("WHERE ur.\"Name\" = '");
                sbQuery.Append(EscapeSql(strRoleToDelete));
                sbQuery.Append("' ");

                oRst.DoQuery(sbQuery.ToString());
                oRst.MoveFirst();
                var bForceDelete = false;
                if (!oRst.EoF)
                {
                    var res = oRst.Fields.Item(sMenuRoleCount).Value.ToString();
                    int rolesInUse = 0;

                    if (int.TryParse(res, out rolesInUse) && rolesInUse > 0)
                    {
                        // MessageBox returns 1 for the first button, Yes. Answering Yes here also
                        // stands in for the general confirmation below, so the user is asked only
                        // once.
                        bForceDelete = SBO_Application.MessageBox("There are currently menu entries assigned to this role. Do you want to continue removing this role?", 2, "Yes", "No") == 1;

                        if (!bForceDelete)
                        {
                            return;
                        }
                    }
                }

                if (!bForceDelete)
                {
                    // Reached only when no menu entries were found; a return of 2 means No and
                    // leaves the data untouched.
                    if (SBO_Application.MessageBox(string.Format("Are you sure you want to delete the {0} role?", strRoleToDelete), 2, "Yes", "No") == 2)
                    {
                        return;
                    }
                }

                // Freezing the form stops redraws during the update; the finally block unfreezes
                // it on every path, including the early returns above.
                SboForm.Freeze(true);
                SBO_Company.StartTransaction();

                sbQuery.Length = 0;

                // Menu-matrix rows go first because their subquery finds the role Code by name and
                // application in the roles table; deleting the role first would leave that
                // subquery with nothing to match.
                sbQuery.Append("DELETE FROM \"@");
                sbQuery.Append(UDT_PORTAL_USER_ROLE_MATRIX);
                sbQuery.Append("\" WHERE \"U_RoleName\" = (SELECT \"Code\" FROM \"@");
                sbQuery.Append(UDT_PORTAL_USER_ROLES);
                sbQuery.Append("\" WHERE \"Name\" = '");
                sbQuery.Append(EscapeSql(strRoleToDelete));
                sbQuery.Append("' AND \"U_ApplicationID\" = '");
                sbQuery.Append(EscapeSql(uDSApp.Value));
                sbQuery.Append("') ");

                oRst.DoQuery(sbQuery.ToString());

                sbQuery.Length = 0;

                sbQuery.Append("DELETE FROM \"@");
                sbQuery.Append(UDT_PORTAL_USER_ROLES);
                sbQuery.Append("\" WHERE \"Name\" = '");
                sbQuery.Append(EscapeSql(strRoleToDelete));
                sbQuery.Append("' AND \"U_ApplicationID\" = '");
                sbQuery.Append(EscapeSql(uDSApp.Value));
                sbQuery.Append("'");

                oRst.DoQuery(sbQuery.ToString());

                // After the commit InTransaction is false, so the rollback in finally only runs
                // when an exception left the transaction open.
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                // Refreshes the matrix so the deleted role disappears from the grid.
                SetRoles();
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("Unable to remove role", ex);
            }
            finally
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                SboForm.Freeze(false);
                if (oRst != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRst);
                    oRst = null;
                }
            }
        }

        /// <summary>
        /// Requires an application in uDSApp before opening the new-role form, then subscribes the
        /// insert callback and passes the application code and the name shown in the combo to that
        /// form.
        /// </summary>
        private void AddRole()
        {
            log.Debug("AddRole");
            if (string.IsNullOrEmpty(uDSApp.Value))
            {
                dorneNoMenuOption.ShowMessage("You must select an application to add a new role.");
                return;
            }
            var fNewRole = new welnoTra_WebRoleNew();
            fNewRole.OnRoleAdded += fNewRole_OnRoleAdded;
            fNewRole.InitializeObject(m_ParentAddon, string.Empty);
            fNewRole.SetApplicationName(uDSApp.Value, cAppCmb.Selected.Description);

        }
        /// <summary>
        /// Callback from the new-role form. It returns false for a blank name, a name over 16
        /// characters, a name already used in any application, a failed insert or an exception; a
        /// 17-character name, for example, is rejected before any query.
        /// </summary>
        private bool fNewRole_OnRoleAdded(string ApplicationCode, string RoleName)
        {
            log.Debug("fNewRole_OnRoleAdded");
            if (string.IsNullOrEmpty(RoleName))
            {
                dorneNoMenuOption.ShowMessage("Role name cannot be blank.");
                return false;
            }
            if (RoleName.Length > 16)
            {
                dorneNoMenuOption.ShowMessage("Role name cannot be more than 16 characters.");
                return false;
            }

            //validate role name is unique as it can be used across multiple applications.
            var sbQuery = new StringBuilder();

            sbQuery.Append("SELECT \"");
            sbQuery.Append(UDF_PUR_APPLICATION_ID);
            sbQuery.Append("\"");

            sbQuery.Append(" FROM \"@");
            sbQuery.Append(UDT_PORTAL_USER_ROLES);
            sbQuery.Append("\" WHERE \"Name\" = '");
            sbQuery.Append(EscapeSql(RoleName));
            sbQuery.Append("' ");

            Recordset oRst = null;
            UserTable oTbl = null;
            try
            {
                oRst = GetNewRecordSet();
                oRst.DoQuery(sbQuery.ToString());
                // A match in any application blocks the add; the application IDs of the existing
                // rows are joined with ", " for the message, for example "A1, A2".
                if (oRst.RecordCount > 0)
                {
                    sbQuery.Length = 0;

                    oRst.MoveFirst();
                    while (!oRst.EoF)
                    {
                        if (sbQuery.Length > 0) sbQuery.Append(", ");
                        sbQuery.Append(oRst.Fields.Item(UDF_PUR_APPLICATION_ID).Value.ToString());
                        oRst.MoveNext();
                    }

                    dorneNoMenuOption.ShowMessage(string.Format("Cannot create role. A role with the name {0} already exists for the {1} application.", RoleName, sbQuery.ToString()));
                    return false;
                }

                // Freeze and the transaction start only after validation passes, so the rejections
                // above leave the form and database unchanged; finally undoes both on every exit.
                SboForm.Freeze(true);
                SBO_Company.StartTransaction();

                // The next number is fetched after the transaction starts and is formatted as an
                // eight-digit Code, so 42 becomes "00000042".
                int iNextNo = SequenceHelper.GetNextNo(UDT_PORTAL_USER_ROLES);

                oTbl = SBO_Company.UserTables.Item(UDT_PORTAL_USER_ROLES);
                oTbl.Code = iNextNo.ToString("00000000");
                oTbl.Name = RoleName;
                // Now setup the UDF fields
                oTbl.UserFields.Fields.Item(UDF_PUR_APPLICATION_ID).Value = ApplicationCode;
                oTbl.UserFields.Fields.Item(UDF_SYSTEMROLE).Value = "N";

                // Add returns a non-zero code on failure; the DI API's last error text is shown,
                // and returning false leaves the transaction open for the rollback in finally.
                if (oTbl.Add() != 0)
                {
                    int i;
                    string strErr;
                    SBO_Company.GetLastError(out i, out strErr);
                    dorneNoMenuOption.HandleException("Unable to add new role: " + strErr, null);
                    return false;
                }
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);

                // Refreshes the matrix so the new role shows up on this form.
                SetRoles();
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("Unable to add new role", ex);
                return false;
            }
            finally
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                SboForm.Freeze(false);
                if (oRst != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRst);
                    oRst = null;
                }
            }
            //Returning true so that the form does close
            return true;
        }


        #endregion

        #region Handle Events

        /// <summary>
        /// Runs before SAP processes an item event. Each button's handler sets BubbleEvent; setting
        /// it false would stop SAP's default handling. Any other item or event type goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it through.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_ADDBTN:
                                BubbleEvent = BUTTON_ADDBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DELBTN:
                                BubbleEvent = BUTTON_DELBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE(pVal);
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
            catch (Exception e)
            {
                HandleException("Error in handle item event before", e);
            }
        }
        /// <summary>
        /// Runs after SAP has handled an item event, which is where the button actions run. Form
        /// close calls OnFormClose and then Release, so nothing uses the COM wrappers after they
        /// are freed.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_ADDBTN:
                                BubbleEvent = BUTTON_ADDBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELBTN:
                                BubbleEvent = BUTTON_DELBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER(pVal);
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
            }
            catch (Exception e)
            {
                HandleException("Error in handle item event after", e);
            }
        }

        /// <summary>
        /// Sets BubbleEvent to true so SAP carries on with its normal handling.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Combo selection reaches this method through the default branch of the after handler;
        /// reloading roles there means the matrix follows each change of application.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_COMBO_SELECT:
                    SetRoles();
					break;
            }

            BubbleEvent = true;
        }

        public bool BUTTON_ADDBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDBTN_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// The add action runs in the after phase, once SAP has finished handling the press.
        /// </summary>
        public bool BUTTON_ADDBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDBTN_PRESSED_EVENT_AFTER");
            AddRole();
            return true;
        }
        public bool BUTTON_DELBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELBTN_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// The delete action runs in the after phase; every check and confirmation happens inside
        /// RemoveSelectedRole.
        /// </summary>
        public bool BUTTON_DELBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELBTN_PRESSED_EVENT_AFTER");
            RemoveSelectedRole();
            return true;
        }

        public bool BUTTON_OK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// OK only closes the form: adds and deletes are already committed when they happen, so
        /// there is nothing left to save here.
        /// </summary>
        public bool BUTTON_OK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }

        public bool BUTTON_CANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// Cancel also just closes; it cannot undo role changes already committed while the form
        /// was open.
        /// </summary>
        public bool BUTTON_CANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }
        /// <summary>
        /// Called from the form-close branch right before Release, while the COM wrappers are still
        /// available; at present it only writes a log line.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion

    }
}
