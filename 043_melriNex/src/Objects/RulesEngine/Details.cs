using System;
using System.Collections.Generic;
using System.Linq;

namespace B1WebAPI.WorkFlow.Common.RulesEngine.Result
{
    /// <summary>
    /// The business rule results stored with a message: &lt;Details&gt;&lt;Alerts&gt;&lt;Alert&gt;...,
    /// read with XmlSerializer.
    /// </summary>
    public class Details
    {
        public List<Alert> Alerts { get; set; } = new List<Alert>();

        public int ErrorCount()
        {
            return CountOf("Error");
        }

        public int WarningsCount()
        {
            return CountOf("Warning");
        }

        private int CountOf(string alertType)
        {
            return Alerts.Count(a => string.Equals(a.AlertType, alertType, StringComparison.OrdinalIgnoreCase));
        }
    }
}
