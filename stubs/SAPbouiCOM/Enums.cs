// Stand-in for the ERP client's UI API (SAPbouiCOM): the enumerations its callers use.
// Values are those the callers rely on (casts, object type numbers, message box buttons);
// the rest are plain running numbers.
namespace SAPbouiCOM
{
    public enum BoEventTypes
    {
        et_ALL_EVENTS = -1,
        et_ITEM_PRESSED = 1,
        et_KEY_DOWN = 2,
        et_GOT_FOCUS = 3,
        et_LOST_FOCUS = 4,
        et_COMBO_SELECT = 5,
        et_CLICK = 6,
        et_DOUBLE_CLICK = 7,
        et_MATRIX_LINK_PRESSED = 8,
        et_MATRIX_COLLAPSE_PRESSED = 9,
        et_VALIDATE = 10,
        et_MATRIX_LOAD = 11,
        et_DATASOURCE_LOAD = 12,
        et_FORM_LOAD = 16,
        et_FORM_UNLOAD = 17,
        et_FORM_ACTIVATE = 18,
        et_FORM_DEACTIVATE = 19,
        et_FORM_CLOSE = 20,
        et_FORM_RESIZE = 21,
        et_FORM_KEY_DOWN = 22,
        et_FORM_MENU_HILIGHT = 23,
        et_PRINT = 24,
        et_PRINT_DATA = 25,
        et_EDIT_REPORT = 26,
        et_CHOOSE_FROM_LIST = 27,
        et_RIGHT_CLICK = 28,
        et_MENU_CLICK = 32,
        et_FORM_DATA_ADD = 33,
        et_FORM_DATA_UPDATE = 34,
        et_FORM_DATA_DELETE = 35,
        et_FORM_DATA_LOAD = 36,
        et_PICKER_CLICKED = 37,
        et_GRID_SORT = 38,
        et_Drag = 39,
        et_FORM_DRAW = 40,
        et_UDO_FORM_BUILD = 41,
        et_UDO_FORM_OPEN = 42,
        et_PRINT_LAYOUT_KEY = 45,
        et_FORM_VISIBLE = 46,
    }

    public enum BoFormMode
    {
        fm_FIND_MODE = 0,
        fm_OK_MODE = 1,
        fm_UPDATE_MODE = 2,
        fm_ADD_MODE = 3,
        fm_VIEW_MODE = 4,
        fm_PRINT_MODE = 5,
        fm_EDIT_MODE = 6,
        fm_ARCHIVE_MODE = 7,
    }

    public enum BoAutoFormMode
    {
        afm_All = -1,
        afm_Ok = 1,
        afm_Update = 2,
        afm_Add = 4,
        afm_Find = 8,
        afm_View = 16,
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
        it_PANE_COMBO_BOX = 104,
        it_ACTIVE_X = 102,
        it_BUTTON_COMBO = 130,
        it_WEB_BROWSER = 131,
    }

    public enum BoDataType
    {
        dt_LONG_NUMBER = 0,
        dt_SHORT_NUMBER = 1,
        dt_QUANTITY = 2,
        dt_PRICE = 3,
        dt_RATE = 4,
        dt_MEASURE = 5,
        dt_SUM = 6,
        dt_PERCENT = 7,
        dt_LONG_TEXT = 8,
        dt_SHORT_TEXT = 9,
        dt_DATE = 10,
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

    public enum BoConditionOperation
    {
        co_NONE = 0,
        co_EQUAL = 1,
        co_GRATER_THAN = 2,
        co_LESS_THAN = 3,
        co_GRATER_EQUAL = 4,
        co_LESS_EQUAL = 5,
        co_NOT_EQUAL = 6,
        co_CONTAIN = 7,
        co_NOT_CONTAIN = 8,
        co_START = 9,
        co_END = 10,
        co_BETWEEN = 11,
        co_NOT_BETWEEN = 12,
        co_IS_NULL = 13,
        co_NOT_NULL = 14,
        co_NOT_GRATER_THAN = 15,
        co_NOT_LESS_THAN = 16,
    }

    public enum BoConditionRelationship
    {
        cr_NONE = 0,
        cr_AND = 1,
        cr_OR = 2,
    }

    public enum BoMenuType
    {
        mt_STRING = 0,
        mt_POPUP = 1,
        mt_SEPERATOR = 2,
    }

    public enum BoAppEventTypes
    {
        aet_ShutDown = 1,
        aet_CompanyChanged = 2,
        aet_LanguageChanged = 3,
        aet_ServerTerminition = 4,
        aet_FontChanged = 5,
    }

    public enum BoAutoManagedAttr
    {
        ama_Visible = 1,
        ama_Editable = 2,
    }

    public enum BoModeVisualBehavior
    {
        mvb_Default = 0,
        mvb_False = 1,
        mvb_True = 2,
    }

    public enum BoExpandType
    {
        et_ValueOnly = 0,
        et_DescriptionOnly = 1,
        et_ValueDescription = 2,
    }

    public enum BoSearchKey
    {
        psk_Index = 0,
        psk_ByValue = 1,
        psk_ByDescription = 2,
    }

    public enum BoSeriesMode
    {
        sf_View = 0,
        sf_Add = 1,
    }

    public enum BoOrderType
    {
        ot_RowOrder = 0,
        ot_SelectionOrder = 1,
    }

    public enum BoFontStyle
    {
        fs_Plain = 0,
        fs_Bold = 1,
        fs_Italic = 2,
        fs_Underline = 4,
    }

    public enum BoCellClickType
    {
        ct_Regular = 0,
        ct_Double = 1,
        ct_Linked = 2,
        ct_Collapsed = 3,
    }

    public enum BoClientType
    {
        ct_Desktop = 0,
        ct_Browser = 1,
    }

    public enum BoColumnSumType
    {
        bst_None = 0,
        bst_Manual = 1,
        bst_Auto = 2,
    }

    public enum BoComboDisplayType
    {
        cdt_Value = 0,
        cdt_Description = 1,
        cdt_both = 2,
    }

    public enum BoCreatableObjectType
    {
        cot_FormCreationParams = 1,
        cot_MenuCreationParams = 2,
        cot_ChooseFromListCreationParams = 3,
        cot_Conditions = 4,
    }

    public enum BoDataTableXmlSelect
    {
        dxs_All = 0,
        dxs_DataOnly = 1,
        dxs_MetaData = 2,
    }

    public enum BoGridColumnType
    {
        gct_EditText = 16,
        gct_ComboBox = 113,
        gct_CheckBox = 121,
        gct_Picture = 117,
    }

    public enum BoGridSortType
    {
        gst_Ascending = 0,
        gst_Descending = 1,
    }

    public enum BoMatrixSelect
    {
        ms_None = 0,
        ms_Single = 1,
        ms_Auto = 2,
        ms_NotSupported = 3,
    }

    public enum BoMatrixXmlSelect
    {
        mxs_All = 0,
        mxs_OnlyVisible = 1,
    }

    public enum BoMessageBoxResult
    {
        mbr_Btn1 = 1,
        mbr_Btn2 = 2,
        mbr_Btn3 = 3,
    }

    public enum BoModifiersEnum
    {
        mt_None = 0,
        mt_SHIFT = 1,
        mt_CTRL = 2,
        mt_ALT = 4,
    }

    public enum BoPickerType
    {
        pt_None = 0,
        pt_Search = 1,
        pt_Calendar = 2,
    }

    public enum BoButtonTypes
    {
        bt_Caption = 0,
        bt_Image = 1,
    }

    public enum BoFormStateEnum
    {
        fs_Minimized = 0,
        fs_Maximized = 1,
        fs_Restore = 2,
    }

    public enum BoFormBorderStyle
    {
        fbs_Fixed = 0,
        fbs_Sizable = 1,
        fbs_Floating = 2,
        fbs_FixedNoTitle = 3,
        fbs_None = 4,
    }

    public enum BoWindowsMessageType
    {
        bo_WM_TIMER = 0x113,
    }

    public enum BoLanguages
    {
        ln_Hebrew = 1,
        ln_Spanish_Ar = 2,
        ln_English = 3,
        ln_Polish = 5,
        ln_English_Sg = 6,
        ln_Spanish_Pa = 7,
        ln_English_Gb = 8,
        ln_German = 9,
        ln_Serbian = 10,
        ln_Danish = 11,
        ln_Norwegian = 12,
        ln_Italian = 13,
        ln_Hungarian = 14,
        ln_Chinese = 15,
        ln_Dutch = 16,
        ln_Finnish = 17,
        ln_Greek = 18,
        ln_Portuguese = 19,
        ln_Swedish = 20,
        ln_English_Cy = 21,
        ln_French = 22,
        ln_Spanish = 23,
        ln_Russian = 24,
        ln_Spanish_La = 25,
        ln_Czech_Cz = 26,
        ln_Slovak_Sk = 27,
        ln_Korean_Kr = 28,
        ln_Portuguese_Br = 29,
        ln_Japanese_Jp = 30,
        ln_Turkish_Tr = 31,
        ln_TrdtnlChinese_Hk = 35,
        ln_Ukrainian = 44,
    }

    /// <summary>Business objects the client can open, numbered by their object type.</summary>
    public enum BoLinkedObject
    {
        /// <summary>
        /// This stub holds only the members listed here, while the library's BoLinkedObject names
        /// many more object types, so code that uses a member missing here does not build against
        /// this stub.
        /// </summary>
        lf_None = -1,
        lf_GLAccounts = 1,
        lf_BusinessPartner = 2,
        lf_Items = 4,
        lf_Invoice = 13,
        lf_InvoiceCreditMemo = 14,
        lf_DeliveryNotes = 15,
        lf_DeliveryNotesReturns = 16,
        lf_Order = 17,
        lf_PurchaseInvoice = 18,
        lf_PurchaseInvoiceCreditMemo = 19,
        lf_GoodsReceiptPO = 20,
        lf_GoodsReturns = 21,
        lf_PurchaseOrder = 22,
        lf_Deposit = 25,
        lf_JournalPosting = 30,
        lf_Receipt = 24,
        lf_VendorPayment = 46,
        lf_CheckForPayment = 57,
        lf_GoodsReceipt = 59,
        lf_GoodsIssue = 60,
        lf_Warehouses = 64,
        lf_Warehouse = 64,
        lf_StockRevaluation = 162,
        lf_ProductionOrder = 202,
        lf_PredatedDeposit = 76,
        lf_Drafts = 112,
        lf_WorkInstructions = 1250000025,
    }

    /// <summary>Client screens that the add-on opens, numbered by their object type.</summary>
    public enum BoFormObjectEnum
    {
        /// <summary>
        /// As with BoLinkedObject, only the screens the add-on opens are listed here, while the
        /// library's BoFormObjectEnum holds many more members.
        /// </summary>
        fo_BusinessPartner = 2,
        fo_Items = 4,
        fo_User = 12,
        fo_Invoice = 13,
        fo_InvoiceCreditMemo = 14,
        fo_DeliveryNotes = 15,
        fo_DeliveryNotesReturns = 16,
        fo_Order = 17,
        fo_PurchaseInvoice = 18,
        fo_PurchaseInvoiceCreditMemo = 19,
        fo_GoodsReceiptPO = 20,
        fo_GoodsReturns = 21,
        fo_PurchaseOrder = 22,
        fo_Quotation = 23,
        fo_ContactWithCustAndVend = 33,
        fo_GoodsReceipt = 59,
        fo_Warehouses = 64,
        fo_StockTransfers = 67,
        fo_Drafts = 112,
        fo_EmployeesInfo = 171,
        fo_Employee = 171,
        fo_InstallBase = 176,
        fo_LoadingFactors = 62,
        fo_ProjectCodes = 63,
        fo_InventorySNs = 94,
        fo_SerialNumbersDetails = 10000045,
        fo_SerialNumberDetails = 10000045,
        fo_UnitOfMeasurement = 10000199,
        fo_UnitOfMeasure = 10000199,
        fo_PurchaseRequest = 1470000113,
        fo_PurchaseQuotation = 540000006,
        fo_StockTransfersRequest = 1250000001,
    }

    /// <summary>Form types of client screens named by the add-on.</summary>
    public static partial class SBOForms
    {
        public const string Warehouses = "62";
    }
}
