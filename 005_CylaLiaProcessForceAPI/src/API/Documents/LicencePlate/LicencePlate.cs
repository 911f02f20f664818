/*
 * Maps the licence plate UDO DORBEFEN_LicPlate: header fields of DORBEFEN_OLPL and three child
 * collections, namely item lines (DORBEFEN_LPL1), batch lines (DORBEFEN_LPL2) and serial lines
 * (DORBEFEN_LPL3), each field read and written through the bean's Get and Set. The constructor
 * creates and registers the three children once, and the interface properties hand out those same
 * instances. ChangeWarehouseCode walks the item lines; for each line with an item code it first
 * reads the journal's next event number and then inserts one row into @DORBEFEN_OLPJ. Only a move
 * in changes the header's warehouse. Two constants give the status codes.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.LicencePlate
{
    [UDOObject(ObjectTypes.LicencePlate, ObjectTypes.otLicencePlate, ObjectTypes.ptLiecencePlate)]
    public partial class LicencePlate : UDOBean, ILicencePlate
    {
        /// <summary>
        /// Set once in the constructor and never replaced; Items, BatchNumbers and SerialNumbers
        /// return these instances as their interfaces.
        /// </summary>
        private readonly LicencePlateItems items;
        private readonly LicencePlateBatchNumbers batchNumbers;
        private readonly LicencePlateSerialNumbers serialNumbers;

        public LicencePlate(string token) : base(token)
        {
            items = RegisterChild(new LicencePlateItems(this), "Items");
            batchNumbers = RegisterChild(new LicencePlateBatchNumbers(this), "BatchNumbers");
            serialNumbers = RegisterChild(new LicencePlateSerialNumbers(this), "SerialNumbers");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_LicPlate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OLPL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public ILicencePlateItems Items
        {
            get { return items; }
        }

        public ILicencePlateBatchNumbers BatchNumbers
        {
            get { return batchNumbers; }
        }

        public ILicencePlateSerialNumbers SerialNumbers
        {
            get { return serialNumbers; }
        }
    }

    public class LicencePlateItems : ChildBeans<ILicencePlateItems>, ILicencePlateItems
    {
        public LicencePlateItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_LPL1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LplItmsCode { get { return Get<int>(); } set { Set(value); } }
        public string U_MngType { get { return Get<string>(); } set { Set(value); } }
        public double U_QtySel { get { return Get<double>(); } set { Set(value); } }
        public double U_QtyLeft { get { return Get<double>(); } set { Set(value); } }
    }

    public class LicencePlateBatchNumbers : ChildBeans<ILicencePlateBatchNumbers>, ILicencePlateBatchNumbers
    {
        public LicencePlateBatchNumbers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_LPL2"; }
        }

        /// <summary>
        /// Batch lines, like serial lines, carry U_LplCode and U_LplItmsCode, the same two fields
        /// that the item lines have.
        /// </summary>
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LplItmsCode { get { return Get<int>(); } set { Set(value); } }
        public int U_LplBatchNumCode { get { return Get<int>(); } set { Set(value); } }
        public string U_BnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
    }

    public class LicencePlateSerialNumbers : ChildBeans<ILicencePlateSerialNumbers>, ILicencePlateSerialNumbers
    {
        public LicencePlateSerialNumbers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_LPL3"; }
        }

        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LplItmsCode { get { return Get<int>(); } set { Set(value); } }
        public int U_LplSerialNumCode { get { return Get<int>(); } set { Set(value); } }
        public int U_SnSysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_SnLotNumber { get { return Get<string>(); } set { Set(value); } }
    }
}

// The licence plate's warehouse moves and statuses, which the plate screen's handlers
// (LicensePlateDataEventHandler, LicensePlateConstontextMenuInitializer.13) call and no file of the
// first commit holds; written from those callers and 001's journal (LicencePlateJournalTable: one row
// an item moved into or out of a plate in a warehouse, InQuantity or OutQuantity).
namespace CylaLia.ProcessForce.API.Documents.LicencePlate
{
    /// <summary>The plate's statuses (U_Status, 10 characters): a judgement, short codes.</summary>
    public static class LicencePlateStatusConstants
    {
        /// <summary>
        /// The one-letter values stored in U_Status: R for a registered plate and U for an
        /// unregistered one.
        /// </summary>
        public const string RegisteredStatus = "R";
        public const string UnregisteredStatus = "U";
    }

    public partial class LicencePlate
    {
        /// <summary>The journal's table: its class names the archive DORBEFEN_ALPJ, so the table is DORBEFEN_OLPJ.</summary>
        private const string JournalTable = "@DORBEFEN_OLPJ";

        /// <summary>
        /// Each item line of the plate gets a journal row in the warehouse: its quantity in (event type 1)
        /// or out (event type 2), numbered after the journal's last event; moved into a warehouse, the
        /// plate is in it.
        /// </summary>
        public void ChangeWarehouseCode(string whsCode, bool into)
        {
            // Items enumerates the plate's item lines, and line is the collection positioned on
            // each one in turn. With no lines, no journal row is written, but a move in still sets
            // the warehouse below.
            foreach (ILicencePlateItems line in Items)
            {
                // A line without an item code gets no journal row and takes no event number.
                if (string.IsNullOrEmpty(line.U_ItemCode)) continue;
                var next = new QueryManager();
                // COALESCE turns an empty journal's NULL maximum into 0, so the first event is 1;
                // with a highest event of 7 this gives 8.
                next.CommandText = "SELECT COALESCE(MAX(T0.\"U_EventNo\"), 0) + 1 FROM \"" + JournalTable + "\" T0";
                int eventNo;
                // The recordset is disposed as soon as the number is read. The query runs again
                // for every line, after the previous line's insert, so a plate with two lines gets
                // 8 and then 9.
                using (CTRecordset rs = next.Execute(Token))
                    eventNo = Convert.ToInt32(rs.Fields.Item(0).Value);
                var qm = new QueryManager();
                qm.CommandText = "INSERT INTO \"" + JournalTable + "\" (\"Code\", \"Name\", \"U_EventNo\", \"U_LplCode\", \"U_EventType\", \"U_EventDate\", "
                    + "\"U_ItemCode\", \"U_InQuantity\", \"U_OutQuantity\", \"U_WhsCode\", \"U_GUID\") "
                    + "VALUES (@code, @code, @no, @plate, @type, @date, @item, @in, @out, @whs, @guid)";
                // Code and Name both get the event number as text, and U_EventNo gets the same
                // number as an int.
                qm.AddParameter("code", eventNo.ToString());
                qm.AddParameter("no", eventNo);
                qm.AddParameter("plate", U_LplCode ?? "");
                // Event type 1 marks a move into the warehouse, and 2 a move out.
                qm.AddParameter("type", into ? 1 : 2);
                qm.AddParameter("date", DateTime.Today);
                qm.AddParameter("item", line.U_ItemCode);
                // Only one of the two quantity columns holds the line quantity: moving 5 units in
                // writes 5 to U_InQuantity and 0 to U_OutQuantity, and moving out does the
                // reverse.
                qm.AddParameter("in", into ? line.U_Qty : 0.0);
                qm.AddParameter("out", into ? 0.0 : line.U_Qty);
                // A null plate code or warehouse code is written as an empty string, not as a
                // database null.
                qm.AddParameter("whs", whsCode ?? "");
                qm.AddParameter("guid", Guid.NewGuid().ToString());
                // The INSERT returns no rows, so its result is disposed straight away.
                qm.Execute(Token).Dispose();
            }
            // Only a move in records the warehouse on the header, through Set; after a move out,
            // U_WhsCode keeps its old value.
            if (into) U_WhsCode = whsCode;
        }
    }
}
