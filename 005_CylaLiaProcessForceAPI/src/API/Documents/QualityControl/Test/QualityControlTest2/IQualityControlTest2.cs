/*
 * Contract of the quality control test document. It has a header with numbering (DocEntry, DocNum,
 * Series), item, warehouse, inspector, status dates, sampling and NCMR fields, and eight child
 * line collections, from test results to item properties. Header and lines pair stored keys with
 * DS_ text values for display. Child collections are reached only through get-only properties, so
 * lines are edited through the returned object rather than replaced.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    /// <summary>
    /// Quality control test (UDO DORBEFEN_QCTest, document table DORBEFEN_OQCT). The DS_ values are what
    /// the screen shows beside the document's own fields (series and numbers of the documents it points
    /// at, names and keys); they are not stored.
    /// </summary>
    public partial interface IQualityControlTest2 : IUDOBean, UIUDOBean
    {
        /// <summary>
        /// DocEntry is the document's key; DocNum is its number within Series, which
        /// SetDefaultSeries can fill.
        /// </summary>
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        string U_TestProtocolNo { get; set; }
        /// <summary>
        /// Test, complaint, manufacturing order, NCMR and pool numbers are ints, while their DS_
        /// counterparts below are strings.
        /// </summary>
        int U_QcTestNo { get; set; }
        string U_Description { get; set; }
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_ItemUoM { get; set; }
        string U_RevCode { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        int U_ComplaintNo { get; set; }
        string U_PrjCode { get; set; }
        string U_InsCode { get; set; }
        string U_ElectronicSign { get; set; }
        string U_Status { get; set; }
        /// <summary>
        /// Each status step has its own nullable date; null means that step holds no date.
        /// </summary>
        DateTime? U_Created { get; set; }
        DateTime? U_Start { get; set; }
        DateTime? U_OnHold { get; set; }
        DateTime? U_WaitingNcmr { get; set; }
        DateTime? U_Closed { get; set; }
        string U_TestStatus { get; set; }
        DateTime? U_PassFailDate { get; set; }
        string U_TransType { get; set; }
        string U_BpCode { get; set; }
        int U_MnfOrder { get; set; }
        string U_MnfOprCode { get; set; }
        /// <summary>
        /// Sample size and the passed and defect quantities are doubles, so fractional quantities
        /// fit; the sample ID and the number of samples are ints.
        /// </summary>
        double U_SampleSize { get; set; }
        int U_SampleId { get; set; }
        string U_UoM { get; set; }
        double U_PassedQty { get; set; }
        double U_DefectQty { get; set; }
        string U_InvMove { get; set; }
        string U_Ncmr { get; set; }
        string U_NcmrInsCode { get; set; }
        int U_NcmrNo { get; set; }
        string U_Remarks { get; set; }
        string U_Header { get; set; }
        string U_Footer { get; set; }
        string U_Origin { get; set; }
        string U_Instructions { get; set; }
        int U_NumberOfSamples { get; set; }
        /// <summary>
        /// Acceptance and rejection numbers are whole counts, kept apart from U_AcReObligatory,
        /// which is a text flag.
        /// </summary>
        int U_AcceptanceNumber { get; set; }
        int U_RejectionNumber { get; set; }
        /// <summary>
        /// Flags and choices from here through U_LinkSNsBatchesAuto are held as text, not as bools.
        /// </summary>
        string U_RefersTo { get; set; }
        string U_AutoCreate { get; set; }
        string U_CreateQCTestPool { get; set; }
        string U_ParamsFromQPlan { get; set; }
        string U_AcReObligatory { get; set; }
        int U_QcPoolNo { get; set; }
        string U_LinkSNsBatchesAuto { get; set; }
        /// <summary>
        /// Display values stay text even where the stored key is an int, as with U_MnfOrder and
        /// U_ComplaintNo.
        /// </summary>
        string DS_ManufacturingSeries { get; set; }
        string DS_ManufacturingDocNum { get; set; }
        string DS_ManufacturingOperationName { get; set; }
        string DS_ManufacturingOperationTableCode { get; set; }
        string DS_ManufacturingOperationStatus { get; set; }
        string DS_InspectorTableCode { get; set; }
        string DS_NcmrInspectorTableCode { get; set; }
        string DS_ComplaintSeries { get; set; }
        string DS_ComplaintNo { get; set; }
        string DS_ComplaintDocNo { get; set; }
        /// <summary>The complaint's key, kept as text: the complaint list hands it as a number, the complaint screen as text.</summary>
        object DS_ComplaintDocEntry { get; set; }
        /// <summary>
        /// Get-only: the header hands out its eight child collections but no setter for any of
        /// them.
        /// </summary>
        IQualityControlTest2TestResults TestResults { get; }
        IQualityControlTest2Batches Batches { get; }
        IQualityControlTest2SerialNumbers SerialNumbers { get; }
        IQualityControlTest2Defects Defects { get; }
        IQualityControlTest2Resources Resources { get; }
        IQualityControlTest2Items Items { get; }
        IQualityControlTest2Attachments Attachments { get; }
        IQualityControlTest2ItemProperties ItemProperties { get; }

        /// <summary>Sets Series to the object's default numbering series.</summary>
        void SetDefaultSeries();
    }

    /// <summary>The test's test results (the test protocol's properties) (table DORBEFEN_QCT1); as a collection, the current line.</summary>
    public interface IQualityControlTest2TestResults : IUDOChildBean, IEnumerable<IQualityControlTest2TestResults>
    {
        int LineId { get; set; }
        int U_Sequence { get; set; }
        string U_PrpCode { get; set; }
        /// <summary>
        /// The condition type comes from the ConditionType enumerator; the two range bounds beside
        /// it are doubles.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.ConditionType U_Expression { get; set; }
        double U_RangeValueFrom { get; set; }
        double U_RangeValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_RefCode { get; set; }
        /// <summary>
        /// A result can be a number in U_TestedValue or a reference code in U_TestedRefCode; both
        /// are kept side by side.
        /// </summary>
        double U_TestedValue { get; set; }
        string U_TestedRefCode { get; set; }
        /// <summary>
        /// QCPassFailConverter.Convert turns a null status into an empty string and passes any
        /// other code through unchanged.
        /// </summary>
        string U_PassFail { get; set; }
        string U_RsnCode { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// Each code on the line has a DS_ name and table code pair for the property, reference,
        /// Wrd and reason codes.
        /// </summary>
        string DS_PrpName { get; set; }
        string DS_PrpTableCode { get; set; }
        string DS_RefName { get; set; }
        string DS_RefTableCode { get; set; }
        string DS_WrdName { get; set; }
        string DS_WrdTableCode { get; set; }
        string DS_RsnName { get; set; }
        string DS_RsnTableCode { get; set; }
    }

    /// <summary>The test's batches (table DORBEFEN_QCT2); as a collection, the current line.</summary>
    public interface IQualityControlTest2Batches : IUDOChildBean, IEnumerable<IQualityControlTest2Batches>
    {
        int LineId { get; set; }
        /// <summary>
        /// Batch and serial number lines repeat the test number as an int.
        /// </summary>
        int U_QcTestNo { get; set; }
        string U_Batch { get; set; }
    }

    /// <summary>The test's serial numbers (table DORBEFEN_QCT3); as a collection, the current line.</summary>
    public interface IQualityControlTest2SerialNumbers : IUDOChildBean, IEnumerable<IQualityControlTest2SerialNumbers>
    {
        int LineId { get; set; }
        int U_QcTestNo { get; set; }
        string U_SuppSerial { get; set; }
        string U_IntrSerial { get; set; }
        string U_BatchId { get; set; }
        /// <summary>
        /// U_SysNumber is an int; U_IsSample is a text flag.
        /// </summary>
        int U_SysNumber { get; set; }
        string U_IsSample { get; set; }
    }

    /// <summary>The test's defects (table DORBEFEN_QCT4); as a collection, the current line.</summary>
    public interface IQualityControlTest2Defects : IUDOChildBean, IEnumerable<IQualityControlTest2Defects>
    {
        int LineId { get; set; }
        int U_QcTestNo { get; set; }
        string U_DefCode { get; set; }
        /// <summary>
        /// Name and table code for U_DefCode, held for display only.
        /// </summary>
        string DS_DefName { get; set; }
        string DS_DefTableCode { get; set; }
    }

    /// <summary>The test's resources (table DORBEFEN_QCT5); as a collection, the current line.</summary>
    public interface IQualityControlTest2Resources : IUDOChildBean, IEnumerable<IQualityControlTest2Resources>
    {
        int LineId { get; set; }
        string U_RscCode { get; set; }
        string U_WhsCode { get; set; }
        /// <summary>
        /// Planned and actual quantities are doubles; the resource's name and UoM come as DS_ text.
        /// </summary>
        double U_PlannedQty { get; set; }
        double U_ActualQty { get; set; }
        string U_Remarks { get; set; }
        string DS_RscName { get; set; }
        string DS_RscUoM { get; set; }
    }

    /// <summary>The test's items (table DORBEFEN_QCT6); as a collection, the current line.</summary>
    public interface IQualityControlTest2Items : IUDOChildBean, IEnumerable<IQualityControlTest2Items>
    {
        int LineId { get; set; }
        /// <summary>
        /// Item lines mirror resource lines field for field, with the item's code, name and UoM in
        /// place of the resource's.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_WhsCode { get; set; }
        double U_PlannedQty { get; set; }
        double U_ActualQty { get; set; }
        string U_Remarks { get; set; }
        string DS_ItemName { get; set; }
        string DS_ItemUoM { get; set; }
    }

    /// <summary>The test's attachments (table DORBEFEN_QCT7); as a collection, the current line.</summary>
    public interface IQualityControlTest2Attachments : IUDOChildBean, IEnumerable<IQualityControlTest2Attachments>
    {
        int LineId { get; set; }
        /// <summary>
        /// Full path, path and file name are three separate strings, alongside a nullable
        /// attachment date.
        /// </summary>
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime? U_AttDate { get; set; }
    }

    /// <summary>The test's item properties (table DORBEFEN_QCT8); as a collection, the current line.</summary>
    public interface IQualityControlTest2ItemProperties : IUDOChildBean, IEnumerable<IQualityControlTest2ItemProperties>
    {
        int LineId { get; set; }
        int U_Sequence { get; set; }
        string U_PrpCode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.ConditionType U_Expression { get; set; }
        double U_RangeValueFrom { get; set; }
        double U_RangeValueTo { get; set; }
        /// <summary>
        /// Beyond the test result fields, item property lines carry nullable validity dates and, as
        /// DS_ text, the unit of measure and the create and update dates.
        /// </summary>
        DateTime? U_ValidFromDate { get; set; }
        DateTime? U_ValidToDate { get; set; }
        string U_RefCode { get; set; }
        double U_TestedValue { get; set; }
        string U_TestedRefCode { get; set; }
        string U_PassFail { get; set; }
        string U_RsnCode { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// These display names differ from the test results' names (DS_PropertyName, not
        /// DS_PrpName), so code written for one line type does not carry over to the other by name.
        /// </summary>
        string DS_PropertyName { get; set; }
        string DS_PropertyTableCode { get; set; }
        string DS_UnitOfMeasure { get; set; }
        string DS_ReferenceName { get; set; }
        string DS_ReferenceTableCode { get; set; }
        string DS_WrdName { get; set; }
        string DS_WrdTableCode { get; set; }
        string DS_RsnName { get; set; }
        string DS_RsnTableCode { get; set; }
        /// <summary>
        /// Create and update dates are text here, not DateTime.
        /// </summary>
        string DS_CreateDate { get; set; }
        string DS_UpdateDate { get; set; }
    }
}
