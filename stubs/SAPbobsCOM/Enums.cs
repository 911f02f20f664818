// Stand-in for the ERP's DI API (SAPbobsCOM): the enumerations the add-on's code names, beside the
// ones in 001's Interop.SAPbobsCOM.cs (compiled into this assembly too). Object type values are the
// object codes that the code's own SQL and strings use ('59', '60', '67', '202', '1250000001', ...).
namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oBusinessPartners = 2,
        oItems = 4,
        oUsers = 12,
        oInvoices = 13,
        oCreditNotes = 14,
        oDeliveryNotes = 15,
        oReturns = 16,
        oOrders = 17,
        oPurchaseInvoices = 18,
        oPurchaseCreditNotes = 19,
        oPurchaseDeliveryNotes = 20,
        oPurchaseReturns = 21,
        oPurchaseOrders = 22,
        oQuotations = 23,
        oJournalEntries = 30,
        oItemGroups = 52,
        oInventoryGenEntry = 59,
        oInventoryGenExit = 60,
        oWarehouses = 64,
        oProductTrees = 66,
        oStockTransfer = 67,
        oDrafts = 112,
        oQueryCategories = 134,
        oUserFields = 152,
        oUserQueries = 160,
        oFormattedSearches = 170,
        oUserTables = 153,
        oMaterialRevaluation = 162,
        oEmployeesInfo = 171,
        oCustomerEquipmentCards = 176,
        oCorrectionPurchaseInvoice = 163,
        oCorrectionPurchaseInvoiceReversal = 164,
        oCorrectionInvoice = 165,
        oCorrectionInvoiceReversal = 166,
        oProductionOrders = 202,
        oUserObjectsMD = 206,
        oUserKeys = 211,
        oChooseFromList = 260,
        oUserPermissionTree = 269,
        BoRecordset = 300,
        BoBridge = 305,
        oPurchaseQuotations = 540000006,
        oStockTransferDraft = 1179,
        oInventoryTransferRequest = 1250000001,
        oPurchaseRequest = 1470000113,
    }

    public enum BoDataServerTypes
    {
        dst_MSSQL = 1,
        dst_MSSQL2005 = 4,
        dst_MSSQL2008 = 6,
        dst_MSSQL2012 = 7,
        dst_MSSQL2014 = 8,
        dst_HANADB = 9,
        dst_MSSQL2016 = 10,
        dst_MSSQL2017 = 11,
    }

    public enum BoFldSubTypes
    {
        st_None = 0,
        st_Address = 63,
        st_Phone = 35,
        st_Time = 84,
        st_Rate = 82,
        st_Sum = 83,
        st_Price = 80,
        st_Quantity = 81,
        st_Percentage = 37,
        st_Measurement = 77,
        st_Link = 66,
        st_Image = 73,
    }

    public enum BoUDOObjType
    {
        boud_MasterData = 1,
        boud_Document = 3,
    }

    /// <summary>
    /// This stub defines only ascending, whereas the DI API's SortOrderEnum also has soDescending,
    /// so descending sorts cannot be written against it.
    /// </summary>
    public enum SortOrderEnum
    {
        soAscending = 0,
    }

    public enum BoIssueMethod
    {
        im_Backflush = 0,
        im_Manual = 1,
    }

    public enum BoUniqueSerialNumber
    {
        usn_None = 0,
        usn_SerialNumber = 1,
        usn_MfrSerialNumber = 2,
        usn_LotNumber = 3,
    }

    /// <summary>
    /// This stub skips value 1, whereas the DI API's BoGLMethods also defines glm_ItemClass there
    /// for accounts set by item group.
    /// </summary>
    public enum BoGLMethods
    {
        glm_WH = 0,
        glm_ItemLevel = 2,
    }

    public enum BoItemTreeTypes
    {
        iAssemblyTree = 0,
        iSalesTree = 1,
        iProductionTree = 2,
        iTemplateTree = 3,
        iNotATree = 4,
        iIngredient = 5,
    }

    public enum BoInventorySystem
    {
        bis_Standard = 0,
        bis_MovingAverage = 1,
        bis_FIFO = 2,
        bis_SNB = 3,
    }

    public enum BoProductionOrderOriginEnum
    {
        bopooManual = 0,
        bopooMRP = 1,
        bopooSalesOrder = 2,
    }

    public enum BoProductionOrderStatusEnum
    {
        boposPlanned = 0,
        boposReleased = 1,
        boposClosed = 2,
        boposCancelled = 3,
    }

    public enum BoProductionOrderTypeEnum
    {
        bopotStandard = 0,
        bopotSpecial = 1,
        bopotDisassembly = 2,
    }

    /// <summary>
    /// Only rxmData is defined in this stub, whereas the DI API's RecordsetXMLModeEnum also offers
    /// a mode that includes the recordset's field metadata.
    /// </summary>
    public enum RecordsetXMLModeEnum
    {
        rxmData = 0,
    }

    public enum ServiceTypes
    {
        SeriesService = 1,
        AlertManagementService = 2,
        ReportTypesService = 3,
    }

    public enum AlertManagementServiceDataInterfaces
    {
        atsdiAlertManagement = 0,
    }

    public enum ReportTypesServiceDataInterfaces
    {
        rtsReportType = 0,
    }

    public enum SeriesServiceDataInterfaces
    {
        ssdiSeries = 0,
        ssdiSeriesCollection = 1,
        ssdiDocumentTypeParams = 2,
    }

    public enum CompanyServiceDataInterfaces
    {
        csdiItemPriceParams = 0,
    }

    /// <summary>The languages, numbered as the client numbers them: the add-on casts the client's
    /// language to this and uses the name as its translation language.</summary>
    public enum BoSuppLangs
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

    /// <summary>How an item's issues are chosen first (item master data IssuePriBy): by serial and batch numbers or by bin locations.</summary>
    public enum IssuePrimarilyByEnum
    {
        ipbSerialAndBatchNumbers = 0,
        ipbBinLocations = 1,
    }
}
