/*
 * Defines the shared vocabulary between the add-on host and its forms: a connection kind, form
 * mode and form type codes, the three ways a form is created, and the contracts for the host and
 * for each form. ISboAddOn exposes the UI application and company objects, paths, event blocking,
 * and creation or update of a form from an XML document name. ISboForm receives before and after
 * callbacks for form data add, load and update, form load and unload, and item events, and
 * identifies its form by UniqueID.
 */
namespace melreTro
{
    using SAPbobsCOM;
    using SAPbouiCOM;
    using System.Diagnostics.CodeAnalysis;
    using melreTro;

    /// <summary>
    /// Values start at 1, so default(ConnectionType) is 0 and matches neither member.
    /// </summary>
    public enum ConnectionType
    {
        BusinessOne = 1,
        ExternalDatabase = 2
    }

    /// <summary>
    /// Values run 0 through 5 without gaps; casting an int outside that range succeeds but gives a
    /// value with no name.
    /// </summary>
    public enum enSAPFormModes
    {
        Find_Mode = 0,
        OK_Mode = 1,
        Update_Mode = 2,
        Add_Mode = 3,
        View_Mode = 4,
        Print_Mode = 5
    }

    /// <summary>
    /// Hex and decimal literals are mixed, so read order carefully: 0x8b is 139, so
    /// sapSalesDelivery at 140 falls between it and 0x8d (141), and sapItemMasterForm at 150
    /// follows sapSalesQuotation at 0x95 (149).
    /// </summary>
    public enum enSAPFormTypes
    {
        None = 0,
        sapSalesInvoice = 0x85,
        sapBusinessPartner = 0x86,
        sapCompanyDetails = 0x88,
        sapGeneralSettings = 0x8a,
        sapSalesOrder = 0x8b,
        sapSalesDelivery = 140,
        sapPurchaseInvoice = 0x8d,
        sapPurchaseOrder = 0x8e,
        sapGoodsReceiptPO = 0x8f,
        sapSalesQuotation = 0x95,
        sapMainMenu = 0xa9,
        sapBillOfMaterials = 0x2a0,
        sapItemMasterForm = 150
    }

    /// <summary>
    /// There is no value 2, so numbering is not contiguous. InitializeObject branches on the three
    /// kinds only: a form loaded from its XML (.srf) file, logic attached to a form the client
    /// already shows (system forms), and a form built in code. The other names are what the
    /// add-on's forms pass, each an alias of the kind its form is.
    /// </summary>
    public enum enSboFormTypes
    {
        CustomFormFromXmlFile = 0,
        SystemFormLogicOnly = 1,
        /// <summary>
        /// Casting 2 to this enum succeeds but yields a value with no name, and it matches none of
        /// the three kinds.
        /// </summary>
        GuiByCode = 3,

        // Forms that set FormXMLFile and are created from their .srf file.
        Standard = CustomFormFromXmlFile,
        /// <summary>
        /// Every alias below shares a value with its kind, so Enum.ToString on such a value can
        /// return any name with that value, not necessarily the one written in code.
        /// </summary>
        TypeSimple = CustomFormFromXmlFile,
        enSboForm = CustomFormFromXmlFile,
        sft_Custom = CustomFormFromXmlFile,
        sfMDIChildForm = CustomFormFromXmlFile,
        oFormTypeS = CustomFormFromXmlFile,
        fType_Grid = CustomFormFromXmlFile,
        stNaN = CustomFormFromXmlFile,
        sSAP = CustomFormFromXmlFile,
        sfModal = CustomFormFromXmlFile,
        ftNormal = CustomFormFromXmlFile,
        enSboFormType_Normal = CustomFormFromXmlFile,
        enNormal = CustomFormFromXmlFile,
        sft_InterMenu = CustomFormFromXmlFile,
        sft_Generic = CustomFormFromXmlFile,
        SBO_FORM_TYPE_MODAL = CustomFormFromXmlFile,
        en_Single = CustomFormFromXmlFile,
        EditableSystemFormType = CustomFormFromXmlFile,
        ftOtherForm = CustomFormFromXmlFile,
        sft_Parent = CustomFormFromXmlFile,
        Normal = CustomFormFromXmlFile,
        sftInEvents = CustomFormFromXmlFile,
        stStandard = CustomFormFromXmlFile,
        EditDelete = CustomFormFromXmlFile,
        ft_Text = CustomFormFromXmlFile,
        eftSingleUser = CustomFormFromXmlFile,
        NativeForm = CustomFormFromXmlFile,
        enSFT_Normal = CustomFormFromXmlFile,
        enSboFormTypes_System = CustomFormFromXmlFile,
        /// <summary>
        /// None is 0 here, so default(enSboFormTypes), None and CustomFormFromXmlFile are the same
        /// value.
        /// </summary>
        None = CustomFormFromXmlFile,
        TypeEx = CustomFormFromXmlFile,
        enSysForm = CustomFormFromXmlFile,
        enSboFormTypes_Normal = CustomFormFromXmlFile,
        sftNormal = CustomFormFromXmlFile,
        NewForm = CustomFormFromXmlFile,
        sft_Other = CustomFormFromXmlFile,
        EnhancedForm = CustomFormFromXmlFile,
        sftSystemForm = CustomFormFromXmlFile,
        ModeForm = CustomFormFromXmlFile,
        MAXSIZED = CustomFormFromXmlFile,
        Modal = CustomFormFromXmlFile,
        fiNORMAL = CustomFormFromXmlFile,
        sft_System = CustomFormFromXmlFile,
        ParentSBO = CustomFormFromXmlFile,
        sft_NormalXML = CustomFormFromXmlFile,
        enFormTypeThis = CustomFormFromXmlFile,
        enbTemplate = CustomFormFromXmlFile,
        NestedModal = CustomFormFromXmlFile,
        v33ParentSboFormType = CustomFormFromXmlFile,
        enNonSystem = CustomFormFromXmlFile,
        sbNormal = CustomFormFromXmlFile,
        XmlForm = CustomFormFromXmlFile,
        enSETFormFreeze = CustomFormFromXmlFile,
        stCustom = CustomFormFromXmlFile,
        SFT_1_ApplicationInternal = CustomFormFromXmlFile,
        un = CustomFormFromXmlFile,
        Base = CustomFormFromXmlFile,
        sNormal = CustomFormFromXmlFile,
        ftOtherForms = CustomFormFromXmlFile,
        eftOther = CustomFormFromXmlFile,
        INACTIVE = CustomFormFromXmlFile,
        eftNormalForm = CustomFormFromXmlFile,
        sft_User = CustomFormFromXmlFile,
        enSboFormNormal = CustomFormFromXmlFile,
        sft_Default = CustomFormFromXmlFile,
        st_Modal = CustomFormFromXmlFile,

        // Hooks on forms the client opens itself (business partner, item, employee, sales order,
        // save query, main menu).
        StandardForm = SystemFormLogicOnly,
        /// <summary>
        /// Because these names share the value 1 with SystemFormLogicOnly, a switch can't give them
        /// separate case labels; duplicate case values don't compile.
        /// </summary>
        MasterData = SystemFormLogicOnly,
        Form = SystemFormLogicOnly,
        sft_SBOToolBox = SystemFormLogicOnly,
        zed_en_SboMainMenuForm = SystemFormLogicOnly,
    }

    /// <summary>
    /// Creating a form needs only an XML document name, while updating one also needs the FormUID
    /// of the form already open.
    /// </summary>
    internal interface ISboAddOn
    {
        void CleanupEvents();
        SAPbouiCOM.Form CreateSBOForm(string XMLDocumentName);
        SAPbouiCOM.Form UpdateSBOForm(string XMLDocumentName, string FormUID);

        /// <summary>
        /// The only settable member; all the others are read-only through this interface.
        /// </summary>
        bool BlockEvents { get; set; }

        bool Connected { get; }

        string FormName { get; }

        string HomePath { get; }

        SAPbouiCOM.Application SboApplication { get; }

        SAPbobsCOM.Company SboCompany { get; }

        string StartupPath { get; }
    }

    internal interface ISboForm
    {
        /// <summary>
        /// The form data handlers hand BubbleEvent back through an out parameter, so each must
        /// assign it before returning.
        /// </summary>
        void HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        void HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        void HANDLE_FORMDATA_LOAD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        void HANDLE_FORMDATA_LOAD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        void HANDLE_FORMDATA_UPDATE_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        void HANDLE_FORMDATA_UPDATE_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
        /// <summary>
        /// Form load, unload and item handlers take BubbleEvent by value, so assigning it inside
        /// them does not reach the caller.
        /// </summary>
        void HANDLE_FORMLOAD_EVENT_AFTER(string FormUID, ref ItemEvent pVal, bool BubbleEvent);
        void HANDLE_FORMLOAD_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, bool BubbleEvent);
        void HANDLE_FORMUNLOAD_EVENT_AFTER(string FormUID, ref ItemEvent pVal, bool BubbleEvent);
        void HANDLE_FORMUNLOAD_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, bool BubbleEvent);
        void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, bool BubbleEvent);
        void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, bool BubbleEvent);

        /// <summary>
        /// Read-only; a form's identity can't be changed through this interface.
        /// </summary>
        string UniqueID { get; }
    }
}
