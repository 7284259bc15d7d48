// Stand-in for the SAP Business One UI API (SAPbouiCOM): the enums the callers use that the first
// commit has no copy of. Item type numbers are those a form's .srf XML gives in item/@type, and
// data source types those of datasource/@type and Column/@Type.
namespace SAPbouiCOM
{
    public enum BoEventTypes
    {
        et_ITEM_PRESSED = 1,
        et_KEY_DOWN = 2,
        et_GOT_FOCUS = 3,
        et_LOST_FOCUS = 4,
        et_COMBO_SELECT = 5,
        et_CLICK = 6,
        et_DOUBLE_CLICK = 7,
        et_MATRIX_LINK_PRESSED = 8,
        et_VALIDATE = 10,
        et_FORM_LOAD = 16,
        et_FORM_UNLOAD = 17,
        et_FORM_CLOSE = 20,
        et_FORM_RESIZE = 21,
        et_RESIZE = 21,
        et_CHOOSE_FROM_LIST = 27,
        et_RIGHT_CLICK = 28,
        et_MENU_CLICK = 32,
        et_FORM_DATA_ADD = 33,
        et_FORM_DATA_UPDATE = 34,
        et_FORM_DATA_LOAD = 36,
    }

    public enum BoFormMode
    {
        fm_FIND_MODE = 0,
        fm_OK_MODE = 1,
        fm_UPDATE_MODE = 2,
        fm_ADD_MODE = 3,
        fm_VIEW_MODE = 4,
    }

    public enum BoFormItemTypes
    {
        it_BUTTON = 4,
        it_STATIC = 8,
        it_EDIT = 16,
        it_FOLDER = 99,
        it_RECTANGLE = 100,
        it_COMBO_BOX = 113,
        it_LINKED_BUTTON = 116,
        it_PICTURE = 117,
        it_EXTEDIT = 118,
        it_CHECK_BOX = 121,
        it_OPTION_BUTTON = 122,
        it_MATRIX = 127,
        it_GRID = 128,
        it_WEB_BROWSER = 131,
    }

    public enum BoFieldsType
    {
        ft_NotDefined = 0,
        ft_AlphaNumeric = 1,
        ft_Integer = 2,
        ft_Text = 3,
        ft_Date = 4,
        ft_Float = 5,
        ft_ShortNumber = 6,
        ft_Quantity = 7,
        ft_Price = 8,
        ft_Rate = 9,
        ft_Measure = 10,
        ft_Sum = 11,
        ft_Percent = 12,
    }

    /// <summary>User data source types (userdatasources datasource/@type).</summary>
    public enum BoDataType
    {
        dt_DATE = 1,
        dt_LONG_NUMBER = 3,
        dt_SHORT_TEXT = 9,
        dt_LONG_TEXT = 10,
        dt_SUM = 11,
        dt_PRICE = 12,
        dt_QUANTITY = 13,
        dt_RATE = 14,
        dt_MEASURE = 15,
        dt_PERCENT = 16,
    }

    public enum BoMatrixSelect
    {
        ms_None = 0,
        ms_Single = 1,
        ms_Auto = 2,
    }

    public enum BoGridColumnType
    {
        gct_EditText = 16,
        gct_ComboBox = 113,
        gct_CheckBox = 121,
    }

    public enum BoLinkedObject
    {
        lf_None = -1,
        lf_BusinessPartner = 2,
        lf_EmployeeInfo = 171,
    }

    public enum BoConditionOperation
    {
        co_EQUAL = 1,
        co_NOT_EQUAL = 7,
    }

    public enum BoConditionRelationship
    {
        cr_NONE = 0,
        cr_AND = 1,
        cr_OR = 2,
    }

    public enum BoDataTableXmlSelect
    {
        dxs_All = 0,
        dxs_DataOnly = 1,
    }

    public enum BoGridSortType
    {
        gst_Ascending = 0,
        gst_Descending = 1,
    }

    public enum BoLanguages
    {
        ln_Hebrew = 1,
        ln_English = 3,
    }
}
