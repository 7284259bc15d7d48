using SAPbouiCOM;
using System;
using melreTro;


namespace melriNex.Forms
{
    public partial class welnoTra_CPSetup : v33ParentSboForm
    {
        public welnoTra_CPSetup()
        {
        }

        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_CPSetup Form.");

            FormXMLFile = "ZEDS_CPSetup";
            base.InitializeObject(ParentAddOn, enSboFormTypes.eftNormalForm, FormUID);

            string ns = this.GetType().Namespace;
            // Strips ".Forms" (6 chars) from the namespace, e.g. "melriNex.Forms"
            // becomes "melriNex"; IndexOf returns -1 without it, so Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);

            // Registers under "UniqueID;ModuleName" after base initialization, since SboForm must
            // exist first; a duplicate key makes Add throw.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();
        }
    }
}
