#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SAPbobsCOM;
using SAPbouiCOM;

using DataTable = SAPbouiCOM.DataTable;
using Conditions = SAPbouiCOM.Conditions;
using Condition = SAPbouiCOM.Condition;
using Button = SAPbouiCOM.Button;
using log4net;
using melreTro;
#endregion


namespace melriNex.Forms
{
    /// <summary>
    /// Modal dialog listing the expense types and users that failed the setup check, with a refresh
    /// button and a link that opens a faulty expense type. It is filled from a DataTable whose rows
    /// carry Type, Key, Name, DimSeg and DSName columns.
    /// </summary>
    public class ZEDS_ExpUserVal : v33ParentSboForm
    {
        #region vars
        public const string FORM_ID = "BRASANIX_ExpUserVal";

        const string DATATABLE_DTHDR = "DTHDR";
        const string DATACOLUMN_DTHDR_MESSAGE = "Message";

        const string DATATABLE_DTMTX = "DTMTX";
        const string DATACOLUMN_DTMTX_TYPE = "Type";
        const string DATACOLUMN_DTMTX_KEY = "Key";
        const string DATACOLUMN_DTMTX_NAME = "Name";
        const string DATACOLUMN_DTMTX_DIMSEG = "DimSeg";
        const string DATACOLUMN_DTMTX_DSNAME = "DSName";

        const string STATICTEXT_MSG1LBL = "Msg1Lbl";

        const string STATICTEXT_MSG2LBL = "Msg2Lbl";

        const string STATICTEXT_MSG3LBL = "Msg3Lbl";

        const string BUTTON_1 = "1";

        const string BUTTON_REFRESHBTN = "RefreshBtn";

        const string MATRIX_6 = "6";
        const string MATRIXCOLUMN_6_V_1 = "V_-1";
        const string MATRIXCOLUMN_6_TYPE = "Type";
        const string MATRIXCOLUMN_6_KEY = "Key";
        const string MATRIXCOLUMN_6_NAME = "Name";
        const string MATRIXCOLUMN_6_DIMSEG = "DimSeg";
        const string MATRIXCOLUMN_6_DSNAME = "DSName";
        #endregion

        /// <summary>
        /// One logger shared by every instance, named after this class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region UDO declarations

        /// <summary>Variables for UDO - DataTable DTHDR</summary>
        private DataTable dDTHDR;
        /// <summary>Variables for UDO - DataTable DTMTX</summary>
        private DataTable dDTMTX;

        /// <summary>Variables for UDO  Item - StaticText Msg1Lbl</summary>
        private Item itmMsg1Lbl;
        private StaticText sMsg1Lbl;


        /// <summary>Variables for UDO  Item - StaticText Msg3Lbl</summary>
        private Item itmMsg3Lbl;
        private StaticText sMsg3Lbl;


        /// <summary>Variables for UDO  Item - StaticText Msg2Lbl</summary>
        private Item itmMsg2Lbl;
        private StaticText sMsg2Lbl;

        /// <summary>Variables for UDO  Item - Button 1</summary>
        private Item itm1;
        private Button b1;

        /// <summary>Variables for UDO  Item - Button RefreshBtn</summary>
        private Item itmRefreshBtn;
        private Button bRefreshBtn;

        /// <summary>Variables for UDO  Item - Matrix 6</summary>
        private Item itm6;
        private Matrix m6;

        #endregion
        private welnoTra_QPSetup Father;

        public ZEDS_ExpUserVal()
        {
        }


        #region "Standard Functions"
        /// <summary>
        /// Loads the form from its XML definition, registers it with the add-on, then caches its
        /// items. PopulateControls must be called afterwards, because Father and the column
        /// bindings are set there.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_ExpUserVal Form.");
            this.FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, enSboFormTypes.sft_NormalXML, FormUID);

            // == START Constructor Code Snippet Template ==

            string _NS = base.GetType().Namespace;
            // Strips ".Forms" (six characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". If the namespace has no ".Forms", IndexOf returns -1 and Remove throws.
            _NS = _NS.Remove(_NS.IndexOf(".Forms"), 6);
            // The registration key is the form's UniqueID, a semicolon and the namespace root.
            // Events for this form are routed through that key.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + _NS, this);
            // == END Constructor Code Snippet Template ==
            LoadScreen();
        }

        /// <summary>
        /// This function loads the form objects into variables and also sets the initial states of the form.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_ExpUserVal screen items.");

            // == START Loadscreen Code Snippet Template ==

            /// <summary>Loading UDO DataTable - DTHDR</summary>
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            /// <summary>Loading UDO DataTable - DTMTX</summary>
            dDTMTX = SboForm.DataSources.DataTables.Item(DATATABLE_DTMTX);

            /// <summary>Loading UDO Item - STATIC Msg1Lbl</summary>
            itmMsg1Lbl = SboForm.Items.Item(STATICTEXT_MSG1LBL);
            /// <summary>Loading UDO Item - STATIC Msg1Lbl - Get specific control</summary>
            sMsg1Lbl = ((StaticText)(itmMsg1Lbl.Specific));

            /// <summary>Loading UDO Item - STATIC Msg2Lbl</summary>
            itmMsg2Lbl = SboForm.Items.Item(STATICTEXT_MSG2LBL);
            /// <summary>Loading UDO Item - STATIC Msg2Lbl - Get specific control</summary>
            sMsg2Lbl = ((StaticText)(itmMsg2Lbl.Specific));

            /// <summary>Loading UDO Item - STATIC Msg3Lbl</summary>
            itmMsg3Lbl = SboForm.Items.Item(STATICTEXT_MSG3LBL);
            /// <summary>Loading UDO Item - STATIC Msg3Lbl - Get specific control</summary>
            sMsg3Lbl = ((StaticText)(itmMsg3Lbl.Specific));

            /// <summary>Loading UDO Item - BUTTON 1</summary>
            itm1 = SboForm.Items.Item(BUTTON_1);
            /// <summary>Loading UDO Item - BUTTON 1 - Get specific control</summary>
            b1 = ((Button)(itm1.Specific));




            // The refresh button is cached like the others so that Release can free it.
            itmRefreshBtn = SboForm.Items.Item(BUTTON_REFRESHBTN);
            bRefreshBtn = ((Button)(itmRefreshBtn.Specific));



            /// <summary>Loading UDO Item - MATRIX 6</summary>
            itm6 = SboForm.Items.Item(MATRIX_6);
            /// <summary>Loading UDO Item - MATRIX 6 - Get specific control</summary>
            m6 = ((Matrix)(itm6.Specific));
            // == END Loadscreen Code Snippet Template ==
        }
        /// <summary>
        /// Frees every cached COM wrapper and nulls the field, so a repeated call skips what is
        /// already released. It runs on form close, after the modal marker has been cleared.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_ExpUserVal screen items.");
            // == START Release Code Snippet Template ==
            /// <summary>Release UF DataTable - DTHDR</summary>
            if (dDTHDR != null)
            {
                // Releasing the wrapper right away keeps the UI API from holding references to a
                // form that is closing.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }
            /// <summary>Release UDO DataTable - DTMTX</summary>
            if (dDTMTX != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMTX);
                dDTMTX = null;
            }

            /// <summary>Release UDO Item - STATIC Msg1Lbl and Specific Static</summary>
            if (itmMsg1Lbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMsg1Lbl);
                itmMsg1Lbl = null;
            }

            if (sMsg1Lbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sMsg1Lbl);
                sMsg1Lbl = null;
            }

            /// <summary>Release UDO Item - STATIC Msg2Lbl and Specific Static</summary>
            if (itmMsg2Lbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMsg2Lbl);
                itmMsg2Lbl = null;
            }

            if (sMsg2Lbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sMsg2Lbl);
                sMsg2Lbl = null;
            }

            /// <summary>Release UDO Item - STATIC Msg3Lbl and Specific Static</summary>
            if (sMsg3Lbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sMsg3Lbl);
                sMsg3Lbl = null;
            }



            /// <summary>Release UDO Item - BUTTON 1 and Specific Button</summary>
            if (itm1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }

            if (b1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b1);
                b1 = null;
            }


            if (itmRefreshBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRefreshBtn);
                itmRefreshBtn = null;
            }

            if (bRefreshBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bRefreshBtn);
                bRefreshBtn = null;
            }


            /// <summary>Release UDO Item - MATRIX 6 and Specific Matrix</summary>
            if (itm6 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm6);
                itm6 = null;
            }

            if (m6 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m6);
                m6 = null;
            }
            // == END Release Code Snippet Template ==
        }

        #endregion
        /// <summary>
        /// Logs the full exception, then shows one flattened message to the user, both on the
        /// status bar and in a blocking message box.
        /// </summary>
        private void HandleException(string Message, System.Exception ex)
        {
            // Wrapping keeps the caller's context message and the original stack together in the
            // log.
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // Builds text such as "Error populating form: outer text; inner text; ", joining every
            // message down the InnerException chain with "; ".
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            base.SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            base.SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #region "Event Handlers"
        /// <summary>
        /// Routes the before-events to the per-item handlers. Whatever BubbleEvent a handler
        /// returns decides whether the UI API carries on with its default action.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {

                    case BoEventTypes.et_ITEM_PRESSED:

                        // == START ItemEvent Before Code Snippet Template ==

                        /// <summary>If the UDO Item - BUTTON 1 - Conforms to any of the CFL Event finish the firm.</summary>
                        switch (pVal.ItemUID)
                        {

                            /// <summary>PRESSED ITEM BUTTON 1</summary>
                            case BUTTON_1:
                                // == ON ITEM PRESSED EVENT BEFORE CALL ==
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            /// <summary>PRESSED ITEM RefreshBtn</summary>
                            case BUTTON_REFRESHBTN:
                                // == ON ITEM PRESSED EVENT BEFORE CALL ==
                                BubbleEvent = BUTTON_REFRESHBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;



                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // == END ItemEvent Before Code Snippet Template ==


                    // == START ItemEvent Before Code Snippet Template ==




                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        /// <summary>If the UDO Item - MATRIX 6 - Conforms to any of the CFL Event finish the firm.</summary>
                        switch (pVal.ItemUID)
                        {

                            /// <summary>MATRIX LINK BUTTON PRESSED EVENT BEFORE ITEM MATRIX 6</summary>
                            case MATRIX_6:
                                // == ON MATRIX_LINK_PRESSED EVENT BEFORE CALL ==
                                BubbleEvent = MATRIX_6_MATRIX_LINK_PRESSED_EVENT_BEFORE(pVal);
                                // A false result here stops the default link action, because this
                                // form opens the target itself.
                                break;


                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // == END ItemEvent Before Code Snippet Template ==


                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;


                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Routes the after-events. On close the modal marker is cleared first and the COM objects
        /// are released last.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {

                    // == START ItemEvent After Code Snippet Template ==
                    case BoEventTypes.et_ITEM_PRESSED:

                        /// <summary>If the UDO Item - BUTTON 1 - Conforms to any of the CFL Event finish the firm.</summary>
                        switch (pVal.ItemUID)
                        {

                            /// <summary>PRESSED ITEM BUTTON 1</summary>
                            case BUTTON_1:
                                // == ON ITEM PRESSED EVENT AFTER CALL ==
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;

                            /// <summary>PRESSED ITEM RefreshBtn</summary>
                            case BUTTON_REFRESHBTN:
                                // == ON ITEM PRESSED EVENT AFTER CALL ==
                                BubbleEvent = BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER(pVal);
                                break;




                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // == END ItemEvent After Code Snippet Template ==



                    // == START Form Close Code Snippet Template ==
                    case BoEventTypes.et_FORM_CLOSE:
                        // Must run before Release, while SboForm is still usable.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    // == END Form Close Code Snippet Template ==


                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;

                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }
        #endregion


        #region Populate Controls

        /// <summary>
        /// Binds the matrix columns, stores the owning setup form and marks this dialog as the open
        /// modal. It then loads the first result set.
        /// </summary>
        public void PopulateControls(welnoTra_QPSetup father, DataTable oDTVal)
        {
            log.Debug("Populating BRASANIX_ExpUserVal controls.");
            try
            {
                // Father must be set before the refresh button is used, since that handler calls
                // it without a null check.
                this.Father = father;
                // Records this form's UniqueID in the shared ManageChild instance, so other code
                // can find the open dialog.
                this.SetAsModal();

                ((Column)((Columns)m6.Columns).Item("Type")).DataBind.Bind(DATATABLE_DTMTX, "Type");
                ((Column)((Columns)m6.Columns).Item("Key")).DataBind.Bind(DATATABLE_DTMTX, "Key");
                ((Column)((Columns)m6.Columns).Item("Name")).DataBind.Bind(DATATABLE_DTMTX, "Name");
                ((Column)((Columns)m6.Columns).Item("DimSeg")).DataBind.Bind(DATATABLE_DTMTX, "DimSeg");
                ((Column)((Columns)m6.Columns).Item("DSName")).DataBind.Bind(DATATABLE_DTMTX, "DSName");


                // IsLoad is true here because DTMTX is not cleared on the first fill.
                LoadMatrix(oDTVal, true);
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        /// <summary>
        /// Copies the rows of oDTVal into DTMTX, trimming each value, and sets the header text from
        /// the row types found. With IsLoad false, the existing rows are removed first so that a
        /// refresh replaces the list rather than adding to it.
        /// </summary>
        public void LoadMatrix(DataTable oDTVal, bool IsLoad = false)
        {
            log.Debug("LoadMatrix");
            bool expense = false;
            bool user = false;
            try
            {

                if (!IsLoad)

                {
                    // Rows are removed from the end, so the indexes still to be removed stay
                    // valid.
                    for (int i = this.dDTMTX.Rows.Count - 1; i >= 0; i--)
                    {
                        dDTMTX.Rows.Remove(i);
                    }

                }
                for (int i = 0; i < oDTVal.Rows.Count; i++)
                {
                    // Appends exactly one row, so Rows.Count - 1 is the index of the row that was
                    // just added.
                    dDTMTX.Rows.Add(1);

                    // Type is compared after trimming and is case-sensitive; only "Expense" and
                    // "User" set a flag.
                    if (oDTVal.GetValue("Type", i).ToString().Trim() == "Expense")
                    {
                        expense = true;
                    }
                    else if (oDTVal.GetValue("Type", i).ToString().Trim() == "User")
                    {
                        user = true;
                    }
                    dDTMTX.SetValue("Type", dDTMTX.Rows.Count - 1, oDTVal.GetValue("Type", i).ToString().Trim());
                    dDTMTX.SetValue("Key", dDTMTX.Rows.Count - 1, oDTVal.GetValue("Key", i).ToString().Trim());
                    dDTMTX.SetValue("Name", dDTMTX.Rows.Count - 1, oDTVal.GetValue("Name", i).ToString().Trim());
                    dDTMTX.SetValue("DimSeg", dDTMTX.Rows.Count - 1, oDTVal.GetValue("DimSeg", i).ToString().Trim());
                    dDTMTX.SetValue("DSName", dDTMTX.Rows.Count - 1, oDTVal.GetValue("DSName", i).ToString().Trim());



                }

                // This combined text is the default. It is kept when both types occur, and also
                // when neither does, such as for an empty input or unknown types.
                string Msg2 = "We discovered issues in the setup of Expense Types and Users. ";
                if ((expense && !user))
                {
                    Msg2 = "We discovered issues in the setup of Expense Types.";
                }
                else if (!expense & user)
                {
                    Msg2 = "We discovered issues in the setup of Users.";
                }
                this.sMsg2Lbl.Caption = Msg2;
                this.sMsg3Lbl.Caption = "You will need to correct the issues with the records indentified bellow to ensure proper functioning of the Portal.";

                // Pushes the DTMTX contents into the matrix and resizes the columns to fit the new
                // values.
                this.m6.LoadFromDataSource();
                this.m6.AutoResizeColumns();
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }
        #endregion

               
        #region EventHandler_HANDLE_EXPLICIT_ITEM_EVENT_BEFORE
        /// <summary>
        /// Fallback for items without their own handler; it lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region EventHandler_HANDLE_EXPLICIT_ITEM_EVENT_AFTER


        /// <summary>
        /// Fallback for items without their own handler; it lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion


        #region EventHandler_BUTTON_1_PRESSED_EVENT_BEFORE
        ///<summary> <para>Use this function to handle the event which is triggered before the BUTTON UDO Item 1.</para> <para></para> 
        ///<para></para><para>Procedure » 15 - Custom Event Handlers [UDO].docx</para>
        ///<para>Page Number in Template document: 13</para>
        ///<para>Book Mark in template document: bMBEvent</para></summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            bool BubbleEvent = true;
            return BubbleEvent;
        }
        #endregion

        #region EventHandler_BUTTON_1_PRESSED_EVENT_AFTER
        ///<summary> <para>Use this function to handle the event which is triggered after the BUTTON UDO item 1.</para> <para></para> 
        ///<para></para><para>Procedure » 15 - Custom Event Handlers [UDO].docx</para>
        ///<para>Page Number in Template document: 13</para>
        ///<para>Book Mark in template document: bMAEvent</para></summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            bool BubbleEvent = true;
            return BubbleEvent;
        }
        #endregion

        #region EventHandler_BUTTON_REFRESHBTN_PRESSED_EVENT_BEFORE
        ///<summary> <para>Use this function to handle the event which is triggered before the BUTTON UDO Item RefreshBtn.</para> <para></para> 
        ///<para></para><para>Procedure » 15 - Custom Event Handlers [UDO].docx</para>
        ///<para>Page Number in Template document: 13</para>
        ///<para>Book Mark in template document: bMBEvent</para></summary>
        public bool BUTTON_REFRESHBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_REFRESHBTN_PRESSED_EVENT_BEFORE");
            bool BubbleEvent = true;
            return BubbleEvent;
        }
        #endregion

        #region EventHandler_BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER
        ///<summary> <para>Use this function to handle the event which is triggered after the BUTTON UDO item RefreshBtn.</para> <para></para> 
        ///<para></para><para>Procedure » 15 - Custom Event Handlers [UDO].docx</para>
        ///<para>Page Number in Template document: 13</para>
        ///<para>Book Mark in template document: bMAEvent</para></summary>
        public bool BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER");
            bool BubbleEvent = true;
            // Re-runs the setup validation through the owning form and passes this dialog in.
            Father.ValidateDataAssumptions(false, this, false);
            return BubbleEvent;
        }
        #endregion

        #region EventHandler_MATRIX_6_MATRIX_LINK_PRESSED_EVENT_BEFORE
        ///<summary> <para>Use this function to handle the event which is triggered before the MATRIX UDO Item 6.</para> <para></para> 
        ///<para></para><para>Procedure » 15 - Custom Event Handlers [UDO].docx</para>
        ///<para>Page Number in Template document: 13</para>
        ///<para>Book Mark in template document: bMBEvent</para></summary>
        public bool MATRIX_6_MATRIX_LINK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_6_MATRIX_LINK_PRESSED_EVENT_BEFORE");
            bool BubbleEvent = true;


            int rowNum = 0;
            string expKey = string.Empty;
            try
            {
                // Row 0 or below is not a data row, for example the column header.
                if (pVal.Row > 0)
                {
                    rowNum = pVal.Row;
                    // Matrix rows are 1-based and DTMTX rows are 0-based, so matrix row 3 reads
                    // DTMTX index 2.
                    if (dDTMTX.GetValue("Type", rowNum - 1).ToString().Trim() == "Expense")
                    {
                        // The key is taken untrimmed, exactly as it is stored in DTMTX.
                        expKey = (dDTMTX.GetValue("Key", rowNum - 1).ToString());

                        BRASANIX_ExpenseType form = new BRASANIX_ExpenseType();
                        form.InitializeObject(this.m_ParentAddon, string.Empty);
                        // The expense type form opens in "Update" mode on that key.
                        form.PopulateControls(rowNum, expKey, "Update", null, "");

                        // Cancelling the default link action stops the UI API from also opening
                        // its own target.
                        BubbleEvent = false;
                    }
                }

                return BubbleEvent;
            }
            catch (Exception ex)
            {
                HandleException("Error opening form.", ex);
                // On failure the event is cancelled, so nothing else opens.
                return false;
            }
        }
        #endregion

        private void OnFormClose()
        {
            this.ClearModal();
        }

        /// <summary>
        /// Setting the marker to an empty string shows that no validation dialog is currently open.
        /// </summary>
        private void ClearModal()
        {
            ManageChild sMmC = ManageChild.GetInstance();
            sMmC.sgExpVal = "";
        }

        private void SetAsModal()
        {
            ManageChild sMmC = ManageChild.GetInstance();
            sMmC.sgExpVal = this.SboForm.UniqueID;
        }

    }
}
