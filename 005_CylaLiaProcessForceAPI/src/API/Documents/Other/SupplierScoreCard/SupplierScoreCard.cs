/*
 * Implements the supplier score card as a DORBEFEN_OSSC header bean with one attachment line
 * collection. The business partner code and four integer counters are stored fields, read and
 * written through Get and Set. The partner name is a plain property that is held only on this
 * instance.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard
{
    /// <summary>
    /// The attribute lists four object type constants for this class.
    /// </summary>
    [UDOObject(ObjectTypes._Scorecard, ObjectTypes.DORBEFEN_OSSC, ObjectTypes.obj_SupplierScoreCard, ObjectTypes.extNone_SupplierScoreCard)]
    public class SupplierScoreCard : UDOBean, ISupplierScoreCard
    {
        private readonly SupplierScoreCardAttachments attachments;

        public SupplierScoreCard(string token) : base(token)
        {
            // Attachments are registered as the child "Attachments", so they are handled with the
            // header.
            attachments = RegisterChild(new SupplierScoreCardAttachments(this), "Attachments");
        }

        public override string UDOCode
        {
            // The object code and the header table share the name DORBEFEN_OSSC.
            get { return "DORBEFEN_OSSC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSSC"; }
        }

        public string U_BpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// A plain auto-property that does not go through Get and Set like the stored fields. Its
        /// value lives only on this object.
        /// </summary>
        public string DS_BpName { get; set; }
        /// <summary>
        /// The four counters are integers and are read back as int through Get&lt;int&gt;.
        /// </summary>
        public int U_NoOfDaysEarly { get { return Get<int>(); } set { Set(value); } }
        public int U_NoOfDaysLate { get { return Get<int>(); } set { Set(value); } }
        public int U_QuantityOver { get { return Get<int>(); } set { Set(value); } }
        public int U_QuantityUnder { get { return Get<int>(); } set { Set(value); } }

        public ISupplierScoreCardAttachments Attachments
        {
            get { return attachments; }
        }
    }

    public class SupplierScoreCardAttachments : ChildBeans<ISupplierScoreCardAttachments>, ISupplierScoreCardAttachments
    {
        public SupplierScoreCardAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Each attachment row holds the full path, the path, the file name and the attachment date
        /// in DORBEFEN_SSC1.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_SSC1"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }
}
