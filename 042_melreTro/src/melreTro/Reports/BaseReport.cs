/*
 * Implements IReport by holding a company name and a report name as settable properties; neither
 * is set or checked here.
 */
#region using


#endregion

namespace melreTro.Reports
{
    public class BaseReport : IReport
    {

        #region Properties

        private string companyName;

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        private string reportName;

        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        #endregion

    }

}
