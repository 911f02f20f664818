/*
 * Models a non-conforming material report as a document bean keyed by DocEntry, with three child
 * line collections for defects, reasons and attachments. The constructor registers the children at
 * once, so Defects, Reasons and Attachments return those same registered objects for the bean's
 * life. The second partial half adds numbering: SetDefaultSeries fills Series and DocNum from the
 * object's default series, and LoadToFormBeforeAdd stamps U_NcmrNo before the base class
 * continues. Defect and reason lines carry U_NcmrNo and name it as their ObjectNumberField;
 * attachment lines have no such column.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction
{
    [UDOObject(ObjectTypes.NcmrTransaction, ObjectTypes.DORBEFEN_TQualityNCMR, ObjectTypes.DORBEFEN_NcmrTrans, ObjectTypes.ReasonNcmrTransaction)]
    public partial class NcmrTransaction : UDOBean, INcmrTransaction
    {
        /// <summary>
        /// Registers the three child collections before any caller can reach Defects, Reasons or
        /// Attachments.
        /// </summary>
        public NcmrTransaction(string token) : base(token)
        {
            RegisterChildren();
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_NcmrTrans"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ONTR"; }
        }

        /// <summary>
        /// This bean alone among these files overrides KeyName, keying its records by the integer
        /// DocEntry.
        /// </summary>
        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// The NCMR number that defect and reason lines also carry in their own U_NcmrNo;
        /// LoadToFormBeforeAdd sets it on add.
        /// </summary>
        public int U_NcmrNo { get { return Get<int>(); } set { Set(value); } }
        public int U_QcTestNo { get { return Get<int>(); } set { Set(value); } }
        public string U_NcmrCrtCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_Created { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Started { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_OnHold { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Closed { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_CorrAction { get { return Get<string>(); } set { Set(value); } }
        public string U_ContAction { get { return Get<string>(); } set { Set(value); } }
        public string U_RecAction { get { return Get<string>(); } set { Set(value); } }
        public string U_PurItems { get { return Get<string>(); } set { Set(value); } }
        public string U_ManItems { get { return Get<string>(); } set { Set(value); } }
        public string U_RetItems { get { return Get<string>(); } set { Set(value); } }
        public string U_Notes { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction
{
    public partial interface INcmrTransaction
    {
        /// <summary>The code (Code) of the inspector record of the NCMR's creator, as the screen shows it.</summary>
        string DS_NcmrCreatorTableCode { get; set; }

        INcmrTransactionDefects Defects { get; }
        INcmrTransactionReasons Reasons { get; }
        INcmrTransactionAttachments Attachments { get; }

        /// <summary>Gives the transaction its object's default series and that series' next number.</summary>
        void SetDefaultSeries();
    }

    /// <summary>The NCMR's defects (table DORBEFEN_NTR1); as a collection, the current line.</summary>
    public interface INcmrTransactionDefects : IUDOChildBean, IEnumerable<INcmrTransactionDefects>
    {
        int LineId { get; set; }
        int U_NcmrNo { get; set; }
        string U_DefCode { get; set; }
    }

    /// <summary>The NCMR's reasons (table DORBEFEN_NTR2); as a collection, the current line.</summary>
    public interface INcmrTransactionReasons : IUDOChildBean, IEnumerable<INcmrTransactionReasons>
    {
        int LineId { get; set; }
        int U_NcmrNo { get; set; }
        string U_NcmrRsnCode { get; set; }
        string DS_NcmrReasonTableCode { get; set; }
        string DS_NcmrReasonName { get; set; }
    }

    /// <summary>The NCMR's attachments (table DORBEFEN_NTR3); as a collection, the current line.</summary>
    public interface INcmrTransactionAttachments : IUDOChildBean, IEnumerable<INcmrTransactionAttachments>
    {
        int LineId { get; set; }
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime? U_AttDate { get; set; }
    }

    public partial class NcmrTransaction
    {
        /// <summary>
        /// Assigned only in RegisterChildren and exposed through the interface-typed properties
        /// below.
        /// </summary>
        private NcmrTransactionDefects defects;
        private NcmrTransactionReasons reasons;
        private NcmrTransactionAttachments attachments;

        private void RegisterChildren()
        {
            // Each child is built with this bean as its master, and RegisterChild's result is kept
            // in the matching field for the properties to return.
            defects = RegisterChild(new NcmrTransactionDefects(this), "Defects");
            reasons = RegisterChild(new NcmrTransactionReasons(this), "Reasons");
            attachments = RegisterChild(new NcmrTransactionAttachments(this), "Attachments");
        }

        /// <summary>
        /// A plain auto-property, kept on this object only and not read or written through Get and
        /// Set like the stored fields.
        /// </summary>
        public string DS_NcmrCreatorTableCode { get; set; }

        public INcmrTransactionDefects Defects
        {
            get { return defects; }
        }

        public INcmrTransactionReasons Reasons
        {
            get { return reasons; }
        }

        public INcmrTransactionAttachments Attachments
        {
            get { return attachments; }
        }

        public void SetDefaultSeries()
        {
            // A ref argument must be assigned before the call, hence the 0. The helper returns the
            // series and writes that series' next number into nextNumber, which becomes DocNum.
            // Example: series 5 with next number 120 gives Series 5 and DocNum 120. If the helper
            // leaves nextNumber unchanged, DocNum becomes 0.
            int nextNumber = 0;
            // Uses the company connection held for this bean's Token and looks the series up by
            // UDOCode, DORBEFEN_NcmrTrans.
            Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(Token), UDOCode, ref nextNumber);
            DocNum = nextNumber;
        }

        /// <summary>An NCMR added takes its DocEntry as its number (U_NcmrNo, unique), as a QC test's NCMR number opens it.</summary>
        public override bool LoadToFormBeforeAdd(SAPbouiCOM.Form form)
        {
            // Set before calling the base method, so the number is already on the bean when the
            // base continues with the add.
            U_NcmrNo = NextDocEntry();
            return base.LoadToFormBeforeAdd(form);
        }
    }

    public class NcmrTransactionDefects : ChildBeans<INcmrTransactionDefects>, INcmrTransactionDefects
    {
        public NcmrTransactionDefects(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_NTR1"; }
        }

        /// <summary>
        /// Names U_NcmrNo, the column this line declares below, as the ObjectNumberField the base
        /// class reads.
        /// </summary>
        protected override string ObjectNumberField => "U_NcmrNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_NcmrNo { get { return Get<int>(); } set { Set(value); } }
        public string U_DefCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class NcmrTransactionReasons : ChildBeans<INcmrTransactionReasons>, INcmrTransactionReasons
    {
        public NcmrTransactionReasons(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_NTR2"; }
        }

        /// <summary>
        /// Same as the defect lines: reason lines also carry U_NcmrNo and name it here.
        /// </summary>
        protected override string ObjectNumberField => "U_NcmrNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_NcmrNo { get { return Get<int>(); } set { Set(value); } }
        public string U_NcmrRsnCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Plain auto-properties, unlike the other members; they are not read or written through
        /// Get and Set, so they live only on this object.
        /// </summary>
        public string DS_NcmrReasonTableCode { get; set; }
        public string DS_NcmrReasonName { get; set; }
    }

    /// <summary>
    /// Attachment lines: unlike defects and reasons, they declare no ObjectNumberField and carry no
    /// U_NcmrNo column.
    /// </summary>
    public class NcmrTransactionAttachments : ChildBeans<INcmrTransactionAttachments>, INcmrTransactionAttachments
    {
        public NcmrTransactionAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_NTR3"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_AttDate { get { return Get<DateTime?>(); } set { Set(value); } }
    }
}
