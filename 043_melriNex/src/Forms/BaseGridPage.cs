/*
 * Base WinForms form for grid pages that keeps a connection string, SBO application and company
 * handles, a resource manager and a service built from the same connection string. It runs SQL
 * text through one shared SqlConnection and binds the resulting DataView to a DevExpress grid or
 * tree list, but only when the control has no data source yet. It also scans query text for
 * [%name] placeholders and pairs each with a selected parameter, and offers a row-indicator draw
 * handler that subclasses can attach. The parameterless constructor leaves the connection null, so
 * the query methods need one of the other constructors.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using log4net;
using System.Resources;
using welnoTra.DAL;
using welnoTra.BLL;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace melriNex.Forms
{
    public class BaseGridPage : System.Windows.Forms.Form
    {
        /// <summary>
        /// The logger is named after the declaring type, BaseGridPage, and is shared by all
        /// subclasses.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string connectionString = string.Empty;
        private ResourceManager rm = null;
        private SAPbobsCOM.Company sbo_Company;
        private SqlConnection sqlConnection = null;
        private SAPbouiCOM.Application sbo_Application;
        protected welnoTraService Service { get; set; }
        protected string ConnectionString { get{ return connectionString; } }
        protected ResourceManager ResManager
        {
            get { return rm; }
            set { rm = value; }
        }
        protected SAPbouiCOM.Application Sbo_Application
        {
            get { return sbo_Application; }
            set { sbo_Application = value; }
        }

        public BaseGridPage()
        {
            
        }

        /// <summary>
        /// The connection is only created here; GetDataViewFromQuery opens and closes it for each
        /// query.
        /// </summary>
        public BaseGridPage(SAPbouiCOM.Application sboApplication, string connStr, SAPbobsCOM.Company comp)
        {
            connectionString = connStr;
            sbo_Company = comp;
            sbo_Application = sboApplication;
            sqlConnection = new SqlConnection(connStr);
            rm = new ResourceManager("melriNex.Properties.Resources", Assembly.GetExecutingAssembly());
            Service = new welnoTraService(connStr);
        }

        /// <summary>
        /// Same setup as the main constructor, with a null company handle.
        /// </summary>
        public BaseGridPage(SAPbouiCOM.Application sboApplication, string connStr)
            : this(sboApplication, connStr, null) {
        }

        public void PopulateGrid(GridControl dataGrid, string sql)
        {
            // Once a source is bound, later calls do nothing, even with different SQL; clear
            // DataSource first to reload.
            if (dataGrid.DataSource != null)
                return;
            dataGrid.DataSource = GetDataViewFromQuery(sql);
        }

        /// <summary>
        /// Opens the shared connection, fills a new DataSet and returns a view over its first
        /// table. The finally block closes the connection even when Fill throws. A statement that
        /// returns no result set leaves Tables empty, so Tables[0] throws.
        /// </summary>
        protected DataView GetDataViewFromQuery(string sqlQuery) {
            DataSet dataSet = null;
            try
            {
                sqlConnection.Open();
                SqlCommand selectCommand = sqlConnection.CreateCommand();
                selectCommand.CommandText = sqlQuery;
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(selectCommand);
                dataSet = new DataSet();
                sqlDataAdapter.Fill(dataSet);
                DataViewManager dataViewManager = new DataViewManager(dataSet);
                return dataViewManager.CreateDataView(dataSet.Tables[0]);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public void PopulateTreelist(DevExpress.XtraTreeList.TreeList treeList, string sql)
        {
            if (treeList.DataSource != null) {
                return;
            }
            // Same bind-once rule as PopulateGrid.
            treeList.DataSource = GetDataViewFromQuery(sql);
        }

        /// <summary>
        /// Parses the parameters.
        /// </summary>
        /// <param name="rawQuery">The raw query.</param>
        /// <param name="selectedParams">The selected parameters.</param>
        /// <returns>List of parameters</returns>
        protected List<PORTALQUERYPARAM> ParseParameters(string rawQuery, List<PORTALQUERYPARAM> selectedParams)
        {
            // Entries follow the order in which placeholders first appear in the query text.
            List<PORTALQUERYPARAM> retVal = new List<PORTALQUERYPARAM>();
            // we need to first go look for parameters to map before actually running the query

            // regex to find [%xxx] parameters
            string patternString = @"\[%[\w]*\]";
            RegexOptions options = ((RegexOptions.IgnoreCase | RegexOptions.Multiline)
                            | RegexOptions.IgnorePatternWhitespace);
            Regex r = new Regex(patternString, options);

            // For example, "where CardCode = [%Cust]" yields the match "[%Cust]", which becomes
            // the name "Cust".
            MatchCollection matches = r.Matches(rawQuery);
            foreach (Match match in matches)
            {
                string matchString = match.Value;
                if (matchString == null || string.Empty.Equals(matchString))
                {
                    break;
                }
                // set the parameter name to the match without any formatting elements
                string newParVal = matchString.Replace("[%", "").Replace("]", "");

                // now look in the selectedParams list
                // if it's null or doesn't contain it - the mapping was not a valid one
                var selParam = selectedParams.FirstOrDefault(x => x.U_ParamName == newParVal);
                // A placeholder counts as unmapped when no selected parameter has that name or
                // when the match has an empty Code. Unmapped names are added with type "X" on
                // every occurrence, so "[%A] or [%A]" gives two entries.
                if (selParam == null || selParam.Code == string.Empty)
                {
                    // this is to indicate an unmapped variable in the query
                    retVal.Add(new PORTALQUERYPARAM()
                    {
                        Code = string.Empty,
                        Name = string.Empty,
                        U_ParamName = newParVal,
                        U_ParamType = "X",
                        U_XPathParamID = string.Empty,
                    });
                }
                else
                {
                    // check to see if we already have this parameter in the list if not
                    // add it
                    var retParam = retVal.FirstOrDefault(x => x.U_ParamName == newParVal);
                    // Mapped parameters are added only once, however often they appear in the
                    // query.
                    if (retParam == null || retParam.U_ParamName == string.Empty)
                        retVal.Add(selParam);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Designer layout that sets a 292 by 273 client area and loads the icon from this form's
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseGridPage));
            this.SuspendLayout();
            // 
            // BaseGridPage
            // 
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BaseGridPage";
            this.ResumeLayout(false);

        }

		/// <summary>
		/// Ons custom draw row indicator.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs"/> instance containing the event data.</param>
		protected virtual void gridView1_CustomDrawRowIndicatorEventHandler(object sender, DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e) {
			// Only indicator cells are drawn here; other parts fall through to default painting.
			if (e.Info.IsRowIndicator) {
				
				// An ImageIndex of -1 drops the indicator glyph, so only the background is
				// painted.
				e.Info.ImageIndex = -1; 

				//paint the indicator's background
				e.Painter.DrawObject(e.Info);
				e.Bounds.Inflate(-1, -1);
				// Handled stops the grid from drawing its default indicator over this one.
				e.Handled = true;
				
			}
		}
    }
}
