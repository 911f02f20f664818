/*
 * Maps the inventory register onto a user-defined object. The register is a numbered document with
 * an open or closed status, a date, and a target document entry and type. The constructor
 * registers the DORBEFEN_IRG1 lines with the header so that both are handled together.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.InventoryRegister
{
    [UDOObject(ObjectTypes.InventoryRegister, ObjectTypes.U_InventoryRegister, ObjectTypes.Type_InventoryRegister_CODE)]
    public class InventoryRegister : UDOBean, IInventoryRegister
    {
        private readonly InventoryRegisterLines lines;

        public InventoryRegister(string token) : base(token)
        {
            lines = RegisterChild(new InventoryRegisterLines(this), "Lines");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OIRG"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIRG"; }
        }

        /// <summary>
        /// The header is keyed by DocEntry, so loading by key takes the document entry number
        /// rather than a code.
        /// </summary>
        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// The field is stored as the letters O and C, which the DatabaseValue attributes on
        /// InventoryRegisterStatus map to Open and Closed.
        /// </summary>
        public InventoryRegisterStatus U_Status { get { return Get<InventoryRegisterStatus>(); } set { Set(value); } }
        public DateTime U_DocDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_TrgDocEnt { get { return Get<int>(); } set { Set(value); } }
        public int U_TrgDocTpe { get { return Get<int>(); } set { Set(value); } }

        public IInventoryRegisterLines Lines
        {
            get { return lines; }
        }
    }

    public class InventoryRegisterLines : ChildBeans<IInventoryRegisterLines>, IInventoryRegisterLines
    {
        public InventoryRegisterLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IRG1"; }
        }

        /// <summary>
        /// Each line names an item, batch, warehouse and quantity. Get and Set take no field name,
        /// so the property names must be the column names.
        /// </summary>
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Batch { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
    }
}
