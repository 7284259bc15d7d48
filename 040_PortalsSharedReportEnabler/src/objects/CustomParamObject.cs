namespace Portals.Shared.ReportEnabler.objects
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml;
    using System.Xml.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web;
    using Resources;

    /// <summary>
    /// Summary description for CustomParamObject
    /// </summary>
    public class CustomParamObject : ParamObject
    {
        #region Custom Post URL's
        /// <summary>
        /// PORTAL POST URL TO UPDATE A CUSTOM SAVED PARAMETER. ADDS {0] WHICH IS THE CODE OF THE SAVED PARAMETER
        /// </summary>
        private const string VALUE_UPDATE_URL = "/udt/ZEDS_USERPARAMVAL/{0}.aspx";

        /// <summary>
        /// PORTAL POST URL TO INSERT A CUSTOM SAVED PARAMETER
        /// </summary>
        private const string VALUE_INSERT_URL = "/udt/ZEDS_USERPARAMVAL.aspx";
        #endregion
        /// <summary>
        /// PRIVATE VARIABLES
        /// </summary>
        private string code = string.Empty;
        private string name = string.Empty;
        private string label = string.Empty;
        private string validationRegEx = string.Empty;
        private string dataType = string.Empty;
        private string defaultValue = string.Empty;
        private string portalQueryId = string.Empty;
        private List<CustomParamValue> savedValues;
        private List<CustomParamListChoices> listChoices;

        #region public get/set
        /// <summary>
        /// GETS OR SETS THE VALUE FOR CODE
        /// </summary>
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// GETS OR SETS THE VALUE FOR NAME
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// GETS OR SETS THE LABEL FOR THIS CUSTOM PARAMETER
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// GETS OR SETS THE VALIDATION REGEX FOR THIS CUSTOM PARAMETER
        /// </summary>
        public string ValidationRegEx
        {
            get { return validationRegEx; }
            set { validationRegEx = value; }
        }

        /// <summary>
        /// GETS OR SETS THE DATA TYPE FOR THIS CUSTOM PARAMETER
        /// </summary>
        public string DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// GETS OR SETS THE DEFAULT VALUE FOR THIS CUSTOM PARAMETER
        /// </summary>
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        /// <summary>
        /// GETS OR SETS THE PORTALQUERYID FOR THIS CUSTOM PARAMETER
        /// </summary>
        public string PortalQueryID
        {
            get { return portalQueryId; }
            set { portalQueryId = value; }
        }

        /// <summary>
        /// GETS OR SETS THE BOOL TO SHOW THAT WE WANT TO SHOW SAVED VALUES
        /// </summary>
        public bool SaveValues { get; set; }

        /// <summary>
        /// CREATED EMPTY ON FIRST READ, SO CALLERS NEVER GET NULL. ONLY DERIVED TYPES CAN REPLACE
        /// THE LIST.
        /// </summary>
        public List<CustomParamValue> SavedValues
        {
            get
            {
                if (savedValues == null)
                {
                    savedValues = new List<CustomParamValue>();
                }
                return savedValues;
            }
            protected set
            {
                savedValues = value;
            }
        }
        
        /// <summary>
        /// CREATED EMPTY ON FIRST READ. SETTING NULL IS ALLOWED AND GIVES A NEW EMPTY LIST ON THE
        /// NEXT READ.
        /// </summary>
        public List<CustomParamListChoices> ListChoices
        {
            get
            {
                if (listChoices == null)
                {
                    listChoices = new List<CustomParamListChoices>();
                }
                return listChoices;
            }
            set
            {
                listChoices = value;
            }
        }
        #endregion

        #region Generate XML
        /// <summary>
        /// SAVES A PARAMETER TO THE CUSTOM TABLE OR UPDATES IT
        /// </summary>
        /// <param name="cpv">custom parameter value object</param>
        public void Save(CustomParamValue cpv)
        {
            // THIS IS AN EXISTING VALUE FOR THE CUSTOM PARAM, WE JUST NEED TO POST
            if (!string.IsNullOrWhiteSpace(cpv.Code) && !string.IsNullOrWhiteSpace(cpv.Name))
            {
                // THE CODE IS PUT INTO THE URL AS IT STANDS, SO BOTH CODE AND NAME MUST BE
                // NON-BLANK FOR THE UPDATE PATH; IF EITHER IS NULL OR WHITESPACE THE VALUE IS
                // INSERTED AS A NEW RECORD INSTEAD.
                BaseViewerControl.DoEnablerPost(GenerateUpdateXML(cpv), string.Format(VALUE_UPDATE_URL, cpv.Code));
            }
            // WE HAVE TO DO A + QUERY TO GET THE CODE & POST
            else
            {
                // THE INSERT REPLY IS READ FOR ITS "key" ELEMENT. THAT KEY BECOMES THE NEW CODE,
                // SO A LATER SAVE OF THE SAME OBJECT TAKES THE UPDATE PATH.
                XmlNode xml = BaseViewerControl.DoEnablerPost(GenerateInsertXML(cpv), VALUE_INSERT_URL);
                using (XmlNodeReader xnr = new XmlNodeReader(xml))
                {
                    // MOVES THE READER PAST ANY LEADING NODES TO THE CONTENT SO XDOCUMENT.LOAD
                    // STARTS AT THE ELEMENT.
                    xnr.MoveToContent();

                    //// PULL OUT THE POST ID
                    var keys = from k in XDocument.Load(xnr).Descendants()
                               where k.Name == "key"
                               select k.Value;

                    // FIRST THROWS IF THE REPLY HOLDS NO "key" ELEMENT. IF THERE ARE SEVERAL, THE
                    // FIRST ONE IN DOCUMENT ORDER IS USED.
                    string val = keys.First<string>();
                    // CODE AND NAME ARE BOTH SET TO THE KEY SO THAT THE UPDATE CHECK IN SAVE,
                    // WHICH NEEDS BOTH, PASSES NEXT TIME.
                    cpv.Code = val;
                    cpv.Name = val;
                }
            }
        }

        /// <summary>
        /// GENERATE THE INSERT XML
        /// </summary>
        public string GenerateInsertXML(CustomParamValue cpv)
        {
            // AN INSERT CARRIES NO CODE, BECAUSE THE PORTAL ASSIGNS IT AND RETURNS IT AS THE KEY.
            return new ZEDS_USERPARAMVAL {
                AssignedUser = cpv.AssignedUser,
                ParamName = cpv.ParamName,
                PortalQueryID = cpv.PortalQueryID,
                Value = cpv.Value,
                LayoutCode = cpv.LayoutCode
            }.GenerateInsertXML();
        }

        /// <summary>
        /// GENERATE THE UPDATE XML
        /// </summary>
        public string GenerateUpdateXML(CustomParamValue cpv)
        {
            ZEDS_USERPARAMVAL cpvObj = new ZEDS_USERPARAMVAL();
            cpvObj.Code = cpv.Code;
            // THIS VALUE IS OVERWRITTEN BY CPV.VALUE FURTHER DOWN, SO THE POSTED VALUE IS ALWAYS
            // CPV.VALUE.
            cpvObj.Value = cpv.Name;
            cpvObj.AssignedUser = cpv.AssignedUser;
            cpvObj.ParamName = cpv.ParamName;
            cpvObj.PortalQueryID = cpv.PortalQueryID;
            cpvObj.Value = cpv.Value;
            cpvObj.LayoutCode = cpv.LayoutCode;

            return cpvObj.GenerateUpdateXML();
        }
        #endregion
    }
}
