namespace Portals.Shared.ReportEnabler.objects
{
    using System.Web;           

    /// <summary>
    /// Summary description for CustomParamListChoices
    /// </summary>
    public class CustomParamListChoices
    {
        /// <summary>
        /// GETS OR SETS THE CODE FOR THIS CUSTOM ITEM
        /// </summary>
        public string Code { get; set; } 
        
        /// <summary>
        /// GETS OR SETS THE NAME FOR THIS CUSTOM ITEM
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// GETS OR SETS THE CUSTOM PARAMETER FOR THIS ITEM
        /// </summary>
        public string ParamCode { get; set; }

        /// <summary>
        /// GETS OR SETS THE SHOWN TEXT
        /// </summary>
        public string Text { get; set; }
        
        /// <summary>
        /// GETS OR SETS THE SAVED VALUE
        /// </summary>
        public string Value { get; set; }   
    }
}
