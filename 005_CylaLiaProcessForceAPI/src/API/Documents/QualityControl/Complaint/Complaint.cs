/*
 * Models the quality control complaint document: a header in DORBEFEN_OCPL keyed by DocEntry, plus
 * four line collections registered with the bean in the constructor. Stored fields go through the
 * inherited Get and Set, while the DS_ values go through GetFormValue and SetFormValue.
 * LookUpFormValues fills eight of those DS_ values from the partner, item and employee tables, and
 * FormDataSources maps the same eight to the screen's data sources. Before a new complaint is
 * added, LoadToFormBeforeAdd numbers it from the highest stored U_ComplaintNo, while the static
 * UpdateAutoManagedAttribute works on a form alone.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Complaint
{
    [UDOObject(ObjectTypes.Complaint, ObjectTypes.DORBEFEN_Complaint, ObjectTypes.DORBEFEN_OComplaint, ObjectTypes.DORBEFEN_TComplaint, ObjectTypes.QualityControlComplaint, ObjectTypes._Complaint, ObjectTypes.oComplaint, ObjectTypes.pfuoComplaint, ObjectTypes.ComplaintCustomer)]
    public partial class Complaint : QualityControlUDOBean, IComplaint
    {
        /// <summary>
        /// Each line collection is created once in the constructor and kept readonly; the Reasons,
        /// Batches, SerialNumbers and Attachments properties hand out these same objects.
        /// </summary>
        private readonly ComplaintReasons reasons;
        private readonly ComplaintBatches batches;
        private readonly ComplaintSerialNumbers serialNumbers;
        private readonly ComplaintAttachments attachments;

        public Complaint(string token) : base(token)
        {
            reasons = RegisterChild(new ComplaintReasons(this), "Reasons");
            batches = RegisterChild(new ComplaintBatches(this), "Batches");
            serialNumbers = RegisterChild(new ComplaintSerialNumbers(this), "SerialNumbers");
            attachments = RegisterChild(new ComplaintAttachments(this), "Attachments");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Complaint"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCPL"; }
        }

        /// <summary>
        /// The key is DocEntry, whereas the Code-keyed beans keep the base class's KeyName; DocNum
        /// and Series are separate fields.
        /// </summary>
        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public int U_ComplaintNo { get { return Get<int>(); } set { Set(value); } }
        public string U_ComplaintType { get { return Get<string>(); } set { Set(value); } }
        public string U_BpCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BpContactCode { get { return Get<int>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrjCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_Created { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Started { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_OnHold { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Closed { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TransType { get { return Get<string>(); } set { Set(value); } }
        public string U_DocNo { get { return Get<string>(); } set { Set(value); } }
        public string U_TransRemarks { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public DateTime? U_Request { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Delivery { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Received { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Inspection { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_ActionWhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_QualityTest { get { return Get<string>(); } set { Set(value); } }
        public string U_QcTest { get { return Get<string>(); } set { Set(value); } }
        public string U_ProdRecall { get { return Get<string>(); } set { Set(value); } }
        public string U_ActionRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Notes { get { return Get<string>(); } set { Set(value); } }
        public int U_Originator { get { return Get<int>(); } set { Set(value); } }
        public int U_Owner { get { return Get<int>(); } set { Set(value); } }
        public string U_OwnerNam { get { return Get<string>(); } set { Set(value); } }
        public string U_OriginNam { get { return Get<string>(); } set { Set(value); } }
        public string U_ConPerNam { get { return Get<string>(); } set { Set(value); } }
        public string U_Header { get { return Get<string>(); } set { Set(value); } }
        public string U_Footer { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// These four read and write the form through GetFormValue and SetFormValue rather than
        /// stored fields, and each name is a key of formDataSources.
        /// </summary>
        public string DS_OwnerFirstName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OwnerLastName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OriginatorFirstName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OriginatorLastName { get { return GetFormValue(); } set { SetFormValue(value); } }

        public IComplaintReasons Reasons
        {
            get { return reasons; }
        }

        public IComplaintBatches Batches
        {
            get { return batches; }
        }

        public IComplaintSerialNumbers SerialNumbers
        {
            get { return serialNumbers; }
        }

        public IComplaintAttachments Attachments
        {
            get { return attachments; }
        }

        public void SetDefaultSeries()
        {
            int nextNumber = 0;
            // Asks DocumentsHelper for this UDOCode's default numbering series, using the company
            // that ConnectionHolder holds for the bean's token, and stores it in Series.
            Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(Token), UDOCode, ref nextNumber);
        }

        /// <summary>A new complaint without a number takes the next complaint number (unique) before it is added.</summary>
        public override bool LoadToFormBeforeAdd(SAPbouiCOM.Form form)
        {
            // Zero marks a complaint with no number yet; a number set earlier is left alone. It is
            // assigned before the base call so the base method sees it. Example: if the highest
            // stored number is 41, the new complaint gets 42.
            if (U_ComplaintNo == 0)
            {
                U_ComplaintNo = GetNextComplaintNo();
            }
            return base.LoadToFormBeforeAdd(form);
        }

        public int GetNextComplaintNo()
        {
            using (var rs = new CTRecordset(Token))
            {
                // There is no filter, so every stored complaint counts. The table is named with
                // the @ prefix that TableName leaves out.
                rs.DoQuery("SELECT MAX(\"U_ComplaintNo\") AS \"MaxNo\" FROM \"@DORBEFEN_OCPL\"");
                // MAX without GROUP BY yields one row even on an empty table, with a NULL value;
                // the RecordCount check covers a recordset with no row at all.
                object max = rs.RecordCount == 0 ? null : rs.Fields.Item("MaxNo").Value;
                // Null and DBNull both count as 0, so the first complaint gets 1. Otherwise the
                // maximum, for example 41, is converted and 42 is returned.
                return (max == null || max is DBNull ? 0 : Convert.ToInt32(max)) + 1;
            }
        }
    }

    /// <summary>
    /// One object is both the reason lines and the accessor of a line's fields. DS_RsnName and
    /// DS_ReasonTableCode are plain auto-properties, held on this object and not read or written
    /// through Get and Set.
    /// </summary>
    public class ComplaintReasons : ChildBeans<IComplaintReasons>, IComplaintReasons
    {
        public ComplaintReasons(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CPL1"; }
        }

        /// <summary>
        /// Gives the base class U_ComplaintNo as this table's object number column, the same name
        /// the header uses for its complaint number. Batches and serial numbers override it the
        /// same way; attachments keep the base's value.
        /// </summary>
        protected override string ObjectNumberField => "U_ComplaintNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_ComplaintNo { get { return Get<int>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string DS_RsnName { get; set; }
        public string DS_ReasonTableCode { get; set; }
    }

    public class ComplaintBatches : ChildBeans<IComplaintBatches>, IComplaintBatches
    {
        public ComplaintBatches(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CPL2"; }
        }

        protected override string ObjectNumberField => "U_ComplaintNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_ComplaintNo { get { return Get<int>(); } set { Set(value); } }
        public string U_Batch { get { return Get<string>(); } set { Set(value); } }
    }

    public class ComplaintSerialNumbers : ChildBeans<IComplaintSerialNumbers>, IComplaintSerialNumbers
    {
        public ComplaintSerialNumbers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CPL3"; }
        }

        protected override string ObjectNumberField => "U_ComplaintNo";

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public int U_ComplaintNo { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Each serial line stores only U_SysNumber through Get and Set. The manufacturer serial
        /// number, internal serial number and batch number are auto-properties beside it.
        /// </summary>
        public int U_SysNumber { get { return Get<int>(); } set { Set(value); } }
        public string DS_ManufacturerSerialNumber { get; set; }
        public string DS_InternalSerialNumber { get; set; }
        public string DS_BatchNumber { get; set; }
    }

    /// <summary>
    /// Attachment lines have no U_ComplaintNo property and do not override ObjectNumberField,
    /// unlike the other three collections.
    /// </summary>
    public class ComplaintAttachments : ChildBeans<IComplaintAttachments>, IComplaintAttachments
    {
        public ComplaintAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CPL4"; }
        }

        public int LineId { get { return Get<int>(); } set { Set(value); } }
        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_AttDate { get { return Get<DateTime?>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Complaint
{
    public partial class Complaint
    {
        /// <summary>
        /// Sets which of the status dates the client keeps editable in the OK and update modes from
        /// the status on the form: the date of the status (created CR, started ST, on hold OH,
        /// closed CL) only, as the screen's data handler enables them; an unknown or empty status
        /// changes nothing. The screen's handlers call it after a complaint is shown or made (false)
        /// and when the user picks another status (true): then the dates are also enabled or
        /// disabled at once, since the form stays in its mode.
        /// </summary>
        public static void UpdateAutoManagedAttribute(Form form, bool statusChanged)
        {
            // The status comes from row 0 of the header data source, so it is what is on the form
            // now, not the bean's U_Status. Trim lets a padded value still match the two-letter
            // codes.
            string status = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL").GetValue("U_Status", 0).Trim();
            // The two arrays are parallel: the date item at index i belongs to the status at index
            // i, so both must keep the same order and length.
            string[] statuses = { "CR", "ST", "OH", "CL" };
            string[] dateItems = { "CrdDatTbx", "StrDatTbx", "OnHDatTbx", "CldDatTbx" };
            if (System.Array.IndexOf(statuses, status) < 0)
            {
                return;
            }
            // afm_Ok and afm_Update are flag values, so OR-ing them gives one mask that applies
            // the setting to both modes in a single call.
            int modes = (int)(BoAutoFormMode.afm_Ok | BoAutoFormMode.afm_Update);
            for (int i = 0; i < statuses.Length; i++)
            {
                // Example: status ST makes only StrDatTbx editable. CrdDatTbx, OnHDatTbx and
                // CldDatTbx get mvb_False, and with statusChanged true their Enabled is set to
                // false at once.
                bool editable = statuses[i] == status;
                SAPbouiCOM.Item item = form.Items.Item(dateItems[i]);
                item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, modes,
                    editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                if (statusChanged)
                {
                    item.Enabled = editable;
                }
            }
        }

        public string DS_BpName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_BpContactName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ItemName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OriginatorId { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OwnerId { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_DocNum { get { return GetFormValue(); } set { SetFormValue(value); } }

        // The screen's sources of the partner's, item's, originator's and owner's names (the ones its
        // data handler clears, less the contact's name, which a pick writes into U_ConPerNam, and the
        // document number, which the item pick empties on the form itself).
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_BpName", "BpNamDs" },
            { "DS_ItemName", "ItmNamDs" },
            { "DS_OriginatorId", "OrgIdDs" },
            { "DS_OriginatorFirstName", "OrgFrNDs" },
            { "DS_OriginatorLastName", "OrgLsNDs" },
            { "DS_OwnerId", "OwnIdDs" },
            { "DS_OwnerFirstName", "OwnFrNDs" },
            { "DS_OwnerLastName", "OwnLsNDs" },
        };

        /// <summary>
        /// The map is keyed by property name and holds the form data source ID as its value. One
        /// static map is shared by every Complaint, and each DS_ property that LookUpFormValues
        /// fills has an entry here.
        /// </summary>
        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        /// <summary>
        /// Looks up one row per source by its key and copies the named columns into DS_ properties:
        /// OCRD (business partners) by CardCode, OITM (items) by ItemCode, and OHEM (employees)
        /// twice by empID, once for the originator and once for the owner.
        /// </summary>
        protected override void LookUpFormValues()
        {
            LookUp("OCRD", "CardCode", U_BpCode, new Dictionary<string, string> { { "CardName", "DS_BpName" } });
            LookUp("OITM", "ItemCode", U_ItemCode, new Dictionary<string, string> { { "ItemName", "DS_ItemName" } });
            // The employee keys are ints turned into strings, so 0 is looked up as "0". empID is
            // both the search key and a copied column, which is how DS_OriginatorId and DS_OwnerId
            // get their values.
            LookUp("OHEM", "empID", U_Originator.ToString(), new Dictionary<string, string> { { "empID", "DS_OriginatorId" }, { "firstName", "DS_OriginatorFirstName" }, { "lastName", "DS_OriginatorLastName" } });
            LookUp("OHEM", "empID", U_Owner.ToString(), new Dictionary<string, string> { { "empID", "DS_OwnerId" }, { "firstName", "DS_OwnerFirstName" }, { "lastName", "DS_OwnerLastName" } });
        }
    }
}
