/*
 * Models one quality control test as a header bean with eleven child line collections, each mapped
 * to its own table, and adds the test's status rules on top of them. The constructor registers
 * every child under a name; header U_ fields go through Get and Set, while DS_ fields go through
 * GetFormValue and SetFormValue. Status flows upward: a line's tested value or reference code sets
 * its pass/fail code through QualityControlTest2ResultStatus.Of, and SetQCTestsStatus and
 * CheckIfTestStatusOfQCTestIsCorrect then read those line codes. Setting a new protocol code
 * through U_TestProtocolNo reloads the test result and item property lines from that protocol and
 * resets their status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    [UDOObject(ObjectTypes.QualityControlTest, ObjectTypes.DORBEFEN_QCTest, ObjectTypes.DORBEFEN_QCTest2, ObjectTypes.DORBEFEN_OQCT, ObjectTypes.DORBEFEN_QCT, ObjectTypes.tQualityControlTest2, ObjectTypes.TestCode)]
    public partial class QualityControlTest2 : QualityControlUDOBean, IQualityControlTest2
    {
        /// <summary>
        /// Each child collection is created once in the constructor with this test as its master
        /// and is never reassigned; the public properties below hand it out only through its
        /// interface type.
        /// </summary>
        private readonly QualityControlTest2TestResults testResults;
        private readonly QualityControlTest2Batches batches;
        private readonly QualityControlTest2SerialNumbers serialNumbers;
        private readonly QualityControlTest2Defects defects;
        private readonly QualityControlTest2Resources resources;
        private readonly QualityControlTest2Items items;
        private readonly QualityControlTest2Attachments attachments;
        private readonly QualityControlTest2ItemProperties itemProperties;

        /// <summary>
        /// Registers all eleven child collections, each under the name given beside it, so the base
        /// bean knows every line table that belongs to this test.
        /// </summary>
        public QualityControlTest2(string token) : base(token)
        {
            testResults = RegisterChild(new QualityControlTest2TestResults(this), "TestResults");
            batches = RegisterChild(new QualityControlTest2Batches(this), "Batches");
            serialNumbers = RegisterChild(new QualityControlTest2SerialNumbers(this), "SerialNumbers");
            defects = RegisterChild(new QualityControlTest2Defects(this), "Defects");
            resources = RegisterChild(new QualityControlTest2Resources(this), "Resources");
            items = RegisterChild(new QualityControlTest2Items(this), "Items");
            attachments = RegisterChild(new QualityControlTest2Attachments(this), "Attachments");
            itemProperties = RegisterChild(new QualityControlTest2ItemProperties(this), "ItemProperties");
            // These last three fields are declared in the later partial parts of this class;
            // because they are readonly they can only be assigned here, in the constructor.
            multipleTestResults = RegisterChild(new QualityControlTest2MultipleTestResults(this), "MultipleTestResults");
            testResultBusinessPartnerRelations = RegisterChild(new QualityControlTest2TestResultBusinessPartnerRelations(this), "TestResultBusinessPartnerRelations");
            itemPropertyBusinessPartnerRelations = RegisterChild(new QualityControlTest2ItemPropertyBusinessPartnerRelations(this), "ItemPropertyBusinessPartnerRelations");
        }

        /// <summary>
        /// SetDefaultSeries passes this code to the series lookup, so the default numbering series
        /// is the one set up for this object code.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_QCTest"; }
        }

        /// <summary>
        /// Header table; the child collections map to DORBEFEN_QCT1 through DORBEFEN_QCT11.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_OQCT"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        /// <summary>
        /// KeyName names this property as the record key.
        /// </summary>
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// The old value is read before Set so TakeProtocol can compare the two; setting the same
        /// code again, or a blank one, leaves the lines as they are.
        /// </summary>
        public string U_TestProtocolNo { get { return Get<string>(); } set { string old = Get<string>(); Set(value); TakeProtocol(old, value); } }
        public int U_QcTestNo { get { return Get<int>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemUoM { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public int U_ComplaintNo { get { return Get<int>(); } set { Set(value); } }
        public string U_PrjCode { get { return Get<string>(); } set { Set(value); } }
        public string U_InsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ElectronicSign { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_Created { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Start { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_OnHold { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_WaitingNcmr { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Closed { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_TestStatus { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_PassFailDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_TransType { get { return Get<string>(); } set { Set(value); } }
        public string U_BpCode { get { return Get<string>(); } set { Set(value); } }
        public int U_MnfOrder { get { return Get<int>(); } set { Set(value); } }
        public string U_MnfOprCode { get { return Get<string>(); } set { Set(value); } }
        public double U_SampleSize { get { return Get<double>(); } set { Set(value); } }
        public int U_SampleId { get { return Get<int>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public double U_PassedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_DefectQty { get { return Get<double>(); } set { Set(value); } }
        public string U_InvMove { get { return Get<string>(); } set { Set(value); } }
        public string U_Ncmr { get { return Get<string>(); } set { Set(value); } }
        public string U_NcmrInsCode { get { return Get<string>(); } set { Set(value); } }
        public int U_NcmrNo { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Header { get { return Get<string>(); } set { Set(value); } }
        public string U_Footer { get { return Get<string>(); } set { Set(value); } }
        public string U_Origin { get { return Get<string>(); } set { Set(value); } }
        public string U_Instructions { get { return Get<string>(); } set { Set(value); } }
        public int U_NumberOfSamples { get { return Get<int>(); } set { Set(value); } }
        public int U_AcceptanceNumber { get { return Get<int>(); } set { Set(value); } }
        public int U_RejectionNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_RefersTo { get { return Get<string>(); } set { Set(value); } }
        public string U_AutoCreate { get { return Get<string>(); } set { Set(value); } }
        public string U_CreateQCTestPool { get { return Get<string>(); } set { Set(value); } }
        public string U_ParamsFromQPlan { get { return Get<string>(); } set { Set(value); } }
        public string U_AcReObligatory { get { return Get<string>(); } set { Set(value); } }
        public int U_QcPoolNo { get { return Get<int>(); } set { Set(value); } }
        public string U_LinkSNsBatchesAuto { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Unlike the U_ fields above, these DS_ values are read and written with GetFormValue and
        /// SetFormValue rather than Get and Set.
        /// </summary>
        public string DS_ManufacturingSeries { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingDocNum { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingOperationName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingOperationTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingOperationStatus { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_InspectorTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_NcmrInspectorTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ComplaintSeries { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ComplaintNo { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ComplaintDocNo { get { return GetFormValue(); } set { SetFormValue(value); } }
        /// <summary>
        /// Typed as object, but the setter turns any value into a string first, so an int 42 is
        /// stored as "42" and null becomes an empty string; the getter returns the string from
        /// GetFormValue.
        /// </summary>
        public object DS_ComplaintDocEntry { get { return GetFormValue(); } set { SetFormValue(Convert.ToString(value)); } }

        /// <summary>
        /// Each line collection is exposed through its interface only, so callers can read and edit
        /// lines but cannot replace the collection.
        /// </summary>
        public IQualityControlTest2TestResults TestResults
        {
            get { return testResults; }
        }

        public IQualityControlTest2Batches Batches
        {
            get { return batches; }
        }

        public IQualityControlTest2SerialNumbers SerialNumbers
        {
            get { return serialNumbers; }
        }

        public IQualityControlTest2Defects Defects
        {
            get { return defects; }
        }

        public IQualityControlTest2Resources Resources
        {
            get { return resources; }
        }

        public IQualityControlTest2Items Items
        {
            get { return items; }
        }

        public IQualityControlTest2Attachments Attachments
        {
            get { return attachments; }
        }

        public IQualityControlTest2ItemProperties ItemProperties
        {
            get { return itemProperties; }
        }

        /// <summary>
        /// The lookup also fills nextNumber through the ref parameter, but only the returned series
        /// is kept; the number is discarded.
        /// </summary>
        public void SetDefaultSeries()
        {
            int nextNumber = 0;
            Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(Token), UDOCode, ref nextNumber);
        }

        /// <summary>A test added takes its DocEntry as its number (U_QcTestNo, unique), by which NCMRs and the QC screens find it.</summary>
        public override bool LoadToFormBeforeAdd(Form form)
        {
            // U_QcTestNo is set before the base call so that the base's load into the add form
            // already carries the number.
            U_QcTestNo = NextDocEntry();
            return base.LoadToFormBeforeAdd(form);
        }

        public override int Add()
        {
            // Set before base.Add so the stored header holds the number; batches, serial numbers
            // and defects name U_QcTestNo as their ObjectNumberField.
            U_QcTestNo = NextDocEntry();
            return base.Add();
        }
    }

    public partial class QualityControlTest2TestResults : ChildBeans<IQualityControlTest2TestResults>, IQualityControlTest2TestResults
    {
        /// <summary>
        /// Every child collection passes the owning test to the ChildBeans base, which ties its
        /// lines to that master.
        /// </summary>
        public QualityControlTest2TestResults(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Line table of the test's property results; CheckIfTestStatusOfQCTestIsCorrect and
        /// SetQCTestsStatus scan it together with the item properties.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_QCT1"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The condition that QualityControlTest2ResultStatus.Of applies to U_TestedValue when the
        /// line has no U_RefCode.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.ConditionType U_Expression { get { return Get<CylaLia.ProcessForce.API.Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_RangeValueFrom { get { return Get<double>(); } set { Set(value); } }
        public double U_RangeValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_RefCode { get { return Get<string>(); } set { Set(value); } }
        public double U_TestedValue { get { return Get<double>(); } set { Set(value); } }
        public string U_TestedRefCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The one-letter result code that SetResultStatus writes and that the header status
        /// methods compare with "T", "P" and "F".
        /// </summary>
        public string U_PassFail { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Plain auto-properties held on this object, unlike the U_ fields above them, which are
        /// read and written through Get and Set.
        /// </summary>
        public string DS_PrpName { get; set; }
        public string DS_PrpTableCode { get; set; }
        public string DS_RefName { get; set; }
        public string DS_RefTableCode { get; set; }
        public string DS_WrdName { get; set; }
        public string DS_WrdTableCode { get; set; }
        public string DS_RsnName { get; set; }
        public string DS_RsnTableCode { get; set; }
    }

    /// <summary>
    /// Batch lines of the test, one batch code per line.
    /// </summary>
    public class QualityControlTest2Batches : ChildBeans<IQualityControlTest2Batches>, IQualityControlTest2Batches
    {
        public QualityControlTest2Batches(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT2"; }
        }

        /// <summary>
        /// Batches, serial numbers and defects override ObjectNumberField with U_QcTestNo, the
        /// number Add gives the header; the other child collections keep the base's.
        /// </summary>
        protected override string ObjectNumberField => "U_QcTestNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_QcTestNo { get { return Get<int>(); } set { Set(value); } }
        public string U_Batch { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Serial number lines of the test; U_IsSample is a string field.
    /// </summary>
    public class QualityControlTest2SerialNumbers : ChildBeans<IQualityControlTest2SerialNumbers>, IQualityControlTest2SerialNumbers
    {
        public QualityControlTest2SerialNumbers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT3"; }
        }

        /// <summary>
        /// Same number field as the batches, so serial lines use the test's U_QcTestNo as well.
        /// </summary>
        protected override string ObjectNumberField => "U_QcTestNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_QcTestNo { get { return Get<int>(); } set { Set(value); } }
        public string U_SuppSerial { get { return Get<string>(); } set { Set(value); } }
        public string U_IntrSerial { get { return Get<string>(); } set { Set(value); } }
        public string U_BatchId { get { return Get<string>(); } set { Set(value); } }
        public int U_SysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_IsSample { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Defect lines, each holding a defect code plus its display name and table code.
    /// </summary>
    public class QualityControlTest2Defects : ChildBeans<IQualityControlTest2Defects>, IQualityControlTest2Defects
    {
        public QualityControlTest2Defects(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT4"; }
        }

        /// <summary>
        /// Defect lines also use U_QcTestNo as their object number field.
        /// </summary>
        protected override string ObjectNumberField => "U_QcTestNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_QcTestNo { get { return Get<int>(); } set { Set(value); } }
        public string U_DefCode { get { return Get<string>(); } set { Set(value); } }
        public string DS_DefName { get; set; }
        public string DS_DefTableCode { get; set; }
    }

    /// <summary>
    /// Resource lines with planned and actual quantities, both doubles.
    /// </summary>
    public class QualityControlTest2Resources : ChildBeans<IQualityControlTest2Resources>, IQualityControlTest2Resources
    {
        public QualityControlTest2Resources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT5"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_PlannedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_RscName { get; set; }
        public string DS_RscUoM { get; set; }
    }

    /// <summary>
    /// Item lines, with the same quantity and remark columns as the resource lines.
    /// </summary>
    public class QualityControlTest2Items : ChildBeans<IQualityControlTest2Items>, IQualityControlTest2Items
    {
        public QualityControlTest2Items(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT6"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_PlannedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_ItemName { get; set; }
        public string DS_ItemUoM { get; set; }
    }

    /// <summary>
    /// Attachment lines; the date is nullable, so a line can have no attachment date.
    /// </summary>
    public class QualityControlTest2Attachments : ChildBeans<IQualityControlTest2Attachments>, IQualityControlTest2Attachments
    {
        public QualityControlTest2Attachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT7"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_AttDate { get { return Get<DateTime?>(); } set { Set(value); } }
    }

    public partial class QualityControlTest2ItemProperties : ChildBeans<IQualityControlTest2ItemProperties>, IQualityControlTest2ItemProperties
    {
        public QualityControlTest2ItemProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT8"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.ConditionType U_Expression { get { return Get<CylaLia.ProcessForce.API.Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_RangeValueFrom { get { return Get<double>(); } set { Set(value); } }
        public double U_RangeValueTo { get { return Get<double>(); } set { Set(value); } }
        public DateTime? U_ValidFromDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_ValidToDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_RefCode { get { return Get<string>(); } set { Set(value); } }
        public double U_TestedValue { get { return Get<double>(); } set { Set(value); } }
        public string U_TestedRefCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PassFail { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_PropertyName { get; set; }
        public string DS_PropertyTableCode { get; set; }
        public string DS_UnitOfMeasure { get; set; }
        public string DS_ReferenceName { get; set; }
        public string DS_ReferenceTableCode { get; set; }
        public string DS_WrdName { get; set; }
        public string DS_WrdTableCode { get; set; }
        public string DS_RsnName { get; set; }
        public string DS_RsnTableCode { get; set; }
        public string DS_CreateDate { get; set; }
        public string DS_UpdateDate { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller, the QC test screen's data handler, which asks it before a test is
    // updated to closed (CL): 0 nothing to report, 1 some properties still have their result to be
    // determined, 2 the test's own status is not specified. A line's result to be determined is the
    // pass/fail code T (the general settings' default property test status, 001); the test's is TD
    // (its default in 001) or none.
    public partial interface IQualityControlTest2
    {
        /// <summary>
        /// Returns 0, 1 or 2; a pending line result is reported before the header status is looked
        /// at.
        /// </summary>
        int CheckIfTestStatusOfQCTestIsCorrect();
    }

    public partial class QualityControlTest2
    {
        /// <summary>
        /// Any line still coded "T" in either collection returns 1 at once; for example one pending
        /// item property with the header at "TD" still gives 1, not 2. With no such line the header
        /// status decides.
        /// </summary>
        public int CheckIfTestStatusOfQCTestIsCorrect()
        {
            foreach (IQualityControlTest2TestResults line in TestResults)
                if (line.U_PassFail == "T") return 1;
            foreach (IQualityControlTest2ItemProperties line in ItemProperties)
                if (line.U_PassFail == "T") return 1;
            // A null, empty or "TD" status gives 2; any other value, such as "PS" or "FL", gives
            // 0.
            return string.IsNullOrEmpty(U_TestStatus) || U_TestStatus == "TD" ? 2 : 0;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its callers, the QC test tools (QualityControlTestTools.PropertyLines), which set the current
    // test result or item property line's result status after its tested value or reference code
    // changes and then colour the line. The rule is the one the multiple test results screen applies
    // to each result (MultipleTestResultsManager.ColorRows / IsPassed): a line with a reference code
    // passes when the tested reference code is that code (with none tested yet it stays as it is);
    // otherwise the tested value is compared with the expression's limits (BT both inclusive; an
    // expression without limits fails, as there).
    public partial class QualityControlTest2TestResults
    {
        /// <summary>
        /// The current U_PassFail is passed in so it survives unchanged when the line has a
        /// reference code but nothing tested yet.
        /// </summary>
        public void SetResultStatus()
        {
            U_PassFail = QualityControlTest2ResultStatus.Of(U_RefCode, U_TestedRefCode, U_Expression, U_RangeValueFrom, U_RangeValueTo, U_TestedValue, U_PassFail);
        }
    }

    public partial class QualityControlTest2ItemProperties
    {
        /// <summary>
        /// Same computation as on the test result lines, over the item property line's own fields.
        /// </summary>
        public void SetResultStatus()
        {
            U_PassFail = QualityControlTest2ResultStatus.Of(U_RefCode, U_TestedRefCode, U_Expression, U_RangeValueFrom, U_RangeValueTo, U_TestedValue, U_PassFail);
        }
    }

    /// <summary>
    /// Shared by both kinds of property lines, so the test results and item properties are judged
    /// by one rule.
    /// </summary>
    internal static class QualityControlTest2ResultStatus
    {
        // A judgement: the line's one-letter pass/fail codes are the passed (P) and failed (F) codes of
        // 001's batch QC status (OBTN U_QCStatus); no file gives the line's own.
        internal const string Passed = "P", Failed = "F";

        /// <summary>
        /// Returns Passed or Failed, or current in exactly one case: reference code set, tested
        /// reference code empty. Example: BT from 5 to 10 with value 7 gives "P"; value 11 gives
        /// "F".
        /// </summary>
        internal static string Of(string refCode, string testedRefCode, ConditionType expression, double from, double to, double value, string current)
        {
            // A reference code takes precedence: the expression and limits are then ignored
            // entirely, and only an exact string match of the tested code passes.
            if (!string.IsNullOrEmpty(refCode))
                return string.IsNullOrEmpty(testedRefCode) ? current : testedRefCode == refCode ? Passed : Failed;
            bool passed;
            switch (expression)
            {
                // Both limits inclusive: from 5, to 10 and value 10 passes, as does value 5.
                case ConditionType.ctBetween: passed = from <= value && value <= to; break;
                // The single-value conditions compare only with the from limit; the to limit is
                // unused for them.
                case ConditionType.ctEqual: passed = from == value; break;
                case ConditionType.ctNotEqual: passed = from != value; break;
                // Passes when the tested value is above from: from 5 with value 5 fails, value 5.1
                // passes.
                case ConditionType.ctGreaterThan: passed = from < value; break;
                case ConditionType.ctGreaterThanOrEqual: passed = from <= value; break;
                // Written with from on the left, so this passes when the tested value is below
                // from; from 5 with value 4 passes.
                case ConditionType.ctLessThan: passed = from > value; break;
                case ConditionType.ctLessThanOrEqual: passed = from >= value; break;
                // Any other condition value, including one without limits, always yields Failed.
                default: passed = false; break;
            }
            return passed ? Passed : Failed;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller: the QC test screen's choose-from-list handler (QualityControlTestEventHandler.ChooseFromList),
    // which gives each property line it adds the default status.
    public partial interface IQualityControlTest2
    {
        /// <summary>The general settings' default status of a new property line (U_DefaultPropertyTestStatus).</summary>
        string DefaultPropertyTestStatus { get; }
    }

    public partial class QualityControlTest2
    {
        /// <summary>
        /// The query runs again on each read; when it returns null the property gives an empty
        /// string, so callers never get null.
        /// </summary>
        public string DefaultPropertyTestStatus
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_CONFIG", "U_DefaultPropertyTestStatus", "Code", "1") ?? string.Empty; }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller, the QC test's right-click handler: the copy entry, and the business
    // partners related to the test result and item property lines (the test's tables DORBEFEN_QCT11 and
    // DORBEFEN_QCT10, as it names them; BaseLineNum: the line's U_LineNum), as the test protocol's.
    public partial interface IQualityControlTest2
    {
        /// <summary>
        /// Relation lines for the test result lines; each links through U_BaseLineNum.
        /// </summary>
        IBusinessPartnerRelationsThridLevel TestResultBusinessPartnerRelations { get; }

        IBusinessPartnerRelationsThridLevel ItemPropertyBusinessPartnerRelations { get; }
    }

    public partial class QualityControlTest2
    {
        /// <summary>
        /// Declared here and assigned in the constructor, with the other children.
        /// </summary>
        private readonly QualityControlTest2TestResultBusinessPartnerRelations testResultBusinessPartnerRelations;
        private readonly QualityControlTest2ItemPropertyBusinessPartnerRelations itemPropertyBusinessPartnerRelations;

        public IBusinessPartnerRelationsThridLevel TestResultBusinessPartnerRelations
        {
            get { return testResultBusinessPartnerRelations; }
        }

        public IBusinessPartnerRelationsThridLevel ItemPropertyBusinessPartnerRelations
        {
            get { return itemPropertyBusinessPartnerRelations; }
        }

        /// <summary>
        /// The test's copy entry: the test on the form is read with its lines, the form goes to add mode
        /// and gets the test back without its key and numbers (as the pool's copy entry).
        /// </summary>
        public static void DuplicateDocument(Form form)
        {
            // A new bean carries the copied values so the test already loaded on the form is not
            // used.
            UIUDOBean test = new QualityControlTest2(string.Empty);
            // The values are read while the form is still in its current mode; only then does it
            // switch to add mode and get them back as a duplicate.
            test.LoadFromForm(form, true);
            form.Mode = BoFormMode.fm_ADD_MODE;
            test.LoadToFormWithDuplicate(form);
        }
    }

    /// <summary>
    /// Business partner relations for test result lines, stored in DORBEFEN_QCT11.
    /// </summary>
    public class QualityControlTest2TestResultBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public QualityControlTest2TestResultBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT11"; }
        }

        /// <summary>
        /// The number of the test line this relation belongs to.
        /// </summary>
        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>
    /// Business partner relations for item property lines, stored in DORBEFEN_QCT10.
    /// </summary>
    public class QualityControlTest2ItemPropertyBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public QualityControlTest2ItemPropertyBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT10"; }
        }

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller, the QC test screen's combo handler (QualityControlTestEventHandler.ComboSelect),
    // which calls it after a test result's or item property's pass/fail is picked, to recompute the
    // test's own status from the lines before they are coloured. A judgement, as no file gives the
    // rule: a failed line (F) fails the test (FL); when every line has passed (P) the test passes (PS);
    // otherwise it is still to be determined (TD); a test without lines keeps its status.
    public partial interface IQualityControlTest2
    {
        void SetQCTestsStatus();
    }

    public partial class QualityControlTest2
    {
        /// <summary>
        /// Both collections count together: three lines with two "P" and one "T" give "TD"; three
        /// "P" give "PS".
        /// </summary>
        public void SetQCTestsStatus()
        {
            int lines = 0, passed = 0;
            foreach (IQualityControlTest2TestResults line in TestResults)
            {
                // The first "F" met sets "FL" and returns, so lines after it are not counted; an
                // "F" in the item properties works the same way.
                if (line.U_PassFail == QualityControlTest2ResultStatus.Failed) { U_TestStatus = "FL"; return; }
                lines++;
                if (line.U_PassFail == QualityControlTest2ResultStatus.Passed) passed++;
            }
            foreach (IQualityControlTest2ItemProperties line in ItemProperties)
            {
                if (line.U_PassFail == QualityControlTest2ResultStatus.Failed) { U_TestStatus = "FL"; return; }
                lines++;
                if (line.U_PassFail == QualityControlTest2ResultStatus.Passed) passed++;
            }
            // With no lines in either collection the existing U_TestStatus is left as it is.
            if (lines > 0)
                U_TestStatus = passed == lines ? "PS" : "TD";
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    public partial interface IQualityControlTest2
    {
        /// <summary>
        /// The multiple results, registered as a child in the constructor like the other line
        /// collections.
        /// </summary>
        IQualityControlTest2MultipleTestResults MultipleTestResults { get; }
    }

    /// <summary>
    /// The test's multiple test results (table DORBEFEN_QCT9): the results recorded one by one for a
    /// test line (U_TestLineNo) of the test results (U_TestType "T") or of the item properties ("I");
    /// as a collection, the current line.
    /// </summary>
    public interface IQualityControlTest2MultipleTestResults : IUDOChildBean, IEnumerable<IQualityControlTest2MultipleTestResults>
    {
        /// <summary>
        /// LineId numbers the result line itself; U_TestLineNo points at the test line it was
        /// recorded for.
        /// </summary>
        int LineId { get; set; }
        int U_TestLineNo { get; set; }
        string U_TestType { get; set; }
        double U_TestedValue { get; set; }
        string U_TestedRefCode { get; set; }
        /// <summary>
        /// Unlike the header's nullable dates, the date and time here are plain DateTime values.
        /// </summary>
        DateTime U_Date { get; set; }
        DateTime U_Time { get; set; }
        string U_InsCode { get; set; }
    }

    public partial class QualityControlTest2
    {
        /// <summary>
        /// Assigned in the constructor; declared here with the interface it serves.
        /// </summary>
        private readonly QualityControlTest2MultipleTestResults multipleTestResults;

        public IQualityControlTest2MultipleTestResults MultipleTestResults
        {
            get { return multipleTestResults; }
        }

        /// <summary>
        /// The condition's code as the test lines store it (its database value: EQ, NE, GT, GE, LT,
        /// LE, BT ...).
        /// </summary>
        public static string GetConditionTypeAbbrev(ConditionType conditionType)
        {
            // The explicit cast means a non-string result from ToDatabase would throw
            // InvalidCastException rather than return null.
            return (string)FieldValueConverter.ToDatabase(conditionType);
        }
    }

    /// <summary>
    /// Stored in DORBEFEN_QCT9; U_TestType tells whether U_TestLineNo refers to a test result or an
    /// item property line.
    /// </summary>
    public class QualityControlTest2MultipleTestResults : ChildBeans<IQualityControlTest2MultipleTestResults>, IQualityControlTest2MultipleTestResults
    {
        public QualityControlTest2MultipleTestResults(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT9"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_TestLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_TestType { get { return Get<string>(); } set { Set(value); } }
        public double U_TestedValue { get { return Get<double>(); } set { Set(value); } }
        public string U_TestedRefCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_Time { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_InsCode { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its callers: the QC test screen's handlers set the protocol (its U_TestPrclCode) and blank and
    // set it again "so the setter sees a change" and the protocol data is reloaded.
    public partial class QualityControlTest2
    {
        /// <summary>
        /// A protocol set in place of another: the test's test result and item property lines become the protocol's
        /// test property and item property lines, each with the default status of a new property line.
        /// </summary>
        private void TakeProtocol(string oldCode, string protocolCode)
        {
            // Nothing happens for an empty code or for a code equal to the previous one.
            if (string.IsNullOrEmpty(protocolCode) || protocolCode == oldCode)
                return;
            var protocol = new TestProtocol.TestProtocol(Token);
            // The protocol is found through its U_TestPrclCode, and its Code is then used as the
            // key to load it.
            string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", protocolCode);
            // If no protocol matches or loading does not return 0, the existing lines stay
            // untouched.
            if (string.IsNullOrEmpty(code) || protocol.GetByKey(code) != 0)
                return;
            // Test results come from the protocol's Properties and item properties from its
            // ItemProperties; the other children are not touched.
            testResults.CopyLinesFrom(protocol.Properties as ChildBeans);
            itemProperties.CopyLinesFrom(protocol.ItemProperties as ChildBeans);
            // Every line then present in either collection gets the default status, read once per
            // line through DefaultPropertyTestStatus.
            foreach (ChildBeans line in testResults.Childs.Concat(itemProperties.Childs))
                line.FieldDictionary["U_PassFail"].Value = DefaultPropertyTestStatus;
        }
    }
}
