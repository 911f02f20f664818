/*
 * Declares SAPbobsCOM enumerations for the table definitions, which pass them as field types,
 * table kinds, yes/no flags and authorization options when they describe user-defined objects.
 * Each enum carries a GUID and a TypeIdentifier scope and name, so the runtime can treat it as the
 * same-named enum of the COM type library. The integer values are what cross the COM boundary, so
 * each one must match the library's value.
 */
namespace SAPbobsCOM
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Every enum here uses the same scope GUID in TypeIdentifier and its full library name as the
    /// identifier; type equivalence matches on both, so editing either string breaks the match.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("3B61D6C1-5943-486C-8116-435F2544D465")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.GeneralServiceDataInterfaces")]
    public enum GeneralServiceDataInterfaces
    {
        
        gsGeneralDataCollection = 0,
        
        gsGeneralData = 1,
        
        gsGeneralCollectionParams = 2,
        
        gsGeneralDataParams = 3,
        
        gsInvokeParams = 4,
    }


    [System.Runtime.InteropServices.GuidAttribute("D4CEAC7F-8997-4B65-BD02-0EB424C424F4")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.BoFieldTypes")]
    public enum BoFieldTypes
    {
        
        /// <summary>
        /// Fixed-length text: the category table pairs it with EditSize, 10 for Code and 100 for
        /// Name.
        /// </summary>
        db_Alpha = 0,
        
        /// <summary>
        /// Long text; the Remarks field of the category table uses it without any EditSize.
        /// </summary>
        db_Memo = 1,
        
        /// <summary>
        /// Integer columns; the table definitions give these an EditSize of 11 for ids, entries and
        /// routing-operation codes.
        /// </summary>
        db_Numeric = 2,
        
        /// <summary>
        /// Also used for time-of-day columns when the field's SubType is st_Time.
        /// </summary>
        db_Date = 3,
        
        db_Float = 4,
    }


    [System.Runtime.InteropServices.GuidAttribute("9D8D55E1-53E9-4900-A840-7D028B98140A")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.BoFormattedSearchActionEnum")]
    public enum BoFormattedSearchActionEnum
    {
        
        bofsaNone = 0,
        
        bofsaValidValues = 1,
        
        bofsaQuery = 2,
    }


    /// <summary>
    /// Provides the set of cartegories in which an authorization can be given
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("AC30015C-E1FB-4D16-8811-17DA000EE0A6")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.BoUPTOptions")]
    public enum BoUPTOptions
    {
        
        /// <summary>
        /// Both the root and the child authorization of the category table use this option.
        /// </summary>
        bou_FullReadNone = 0,
        
        bou_FullNone = 1,
    }


    /// <summary>
    /// Indicates the type of the table
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("AA60CB2F-8722-4526-AC12-9C1B28949400")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.BoUTBTableType")]
    public enum BoUTBTableType
    {
        
        bott_NoObject = 0,
        
        /// <summary>
        /// Header table kind, used by the ingredients category object.
        /// </summary>
        bott_MasterData = 1,
        
        /// <summary>
        /// Line table kind, used by both work registration child tables.
        /// </summary>
        bott_MasterDataLines = 2,
        
        bott_Document = 3,
        
        bott_DocumentLines = 4,
        
        bott_NoObjectAutoIncrement = 5,
    }


    /// <summary>
    /// Provides the options of transaction termination.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("03CD9D32-EB3B-4BB3-B28D-195AD0B032E9")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.BoWfTransOpt")]
    public enum BoWfTransOpt
    {
        
        /// <summary>
        /// Declared out of numeric order: commit is 0 and rollback is 1, so keep the numbers when
        /// editing, not the order.
        /// </summary>
        wf_RollBack = 1,
        
        wf_Commit = 0,
    }


    /// <summary>
    /// Provides the set of options to indicate whether an assertion is YES or NO.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("2BB4DFED-2B33-5CE2-F4A8-A4335A82E224")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.BoYesNoEnum")]
    public enum BoYesNoEnum
    {
        
        /// <summary>
        /// The Can* flags and the Unique key flag of the table definitions take these two values.
        /// </summary>
        tNO = 0,
        
        tYES = 1,
    }


    /// <summary>
    /// Provides the options to indicate the Priority of the Alert
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("67693F9D-3E8B-4209-BE3C-38BA19349C66")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.AlertManagementPriorityEnum")]
    public enum AlertManagementPriorityEnum
    {
        
        atp_Low = 0,
        
        atp_Normal = 1,
        
        atp_High = 2,
    }


    /// <summary>
    /// Provides the options to indicate the Frequency of the Alert
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("112076B2-839C-4A2D-93D1-8973D1E63889")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FC8030BE-F5D2-4B8E-8F92-44228FE30100", "SAPbobsCOM.AlertManagementFrequencyType")]
    public enum AlertManagementFrequencyType
    {
        
        atfi_Minutes = 0,
        
        atfi_Hours = 1,
        
        atfi_Days = 2,
        
        atfi_Weeks = 3,
        
        atfi_Monthly = 4,
    }
}
