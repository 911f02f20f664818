/*
 * Defines form type identifiers for SAP Business One document forms as string constants, grouped
 * into inventory, purchase and sales documents. A second class holds identifiers for item
 * selection and Excel import forms, together with one text key. Neither class has state or
 * behaviour; each member is a compile-time string constant. The identifiers are numeric strings of
 * different lengths, so they are matched as text.
 */
using CylaLia.Core.Forms;
using CylaLia.Core.Forms.SAP;
using CylaLia.Core.Interfaces;
using CylaLia.Core.SystemObjects;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterials;
using CylaLia.ProcessForce.UI.Utils;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    /// <summary>
    /// Because these are const, each value is copied into calling assemblies at compile time, so
    /// changing one means those assemblies must be rebuilt.
    /// </summary>
    internal class SAP_DocumentForms
    {
        public const string Goods_Receipt = "721";

        public const string Goods_Issue = "720";
        public const string Inventory_Transfer_Request = "1250000940";
        public const string Inventory_Transfer = "940";
        public const string Inventory_Counting = "1474000001";
        public const string Inventory_Posting = "1474000006";



        // Purchase
        public const string Purchase_Request = "1470000200";

        public const string Purchase_Blanket_Agreement = "1250000102";
        public const string Purchase_Quotation = "540000988";

        public const string Purchase_Order = "142";
        public const string GRPO = "143";
        public const string Goods_Return_Request = "234234568";
        public const string Goods_Return = "182";
        public const string AP_Invoice = "141";
        public const string AP_Credit_Memo = "181";
        public const string AP_Reserve_Invoice = "60092";

        // Sales
        public const string Sales_Blanket_Agreement = "1250000100";

        public const string Sales_Quotation = "149";
        public const string Sales_Order = "139";
        public const string Delivery = "140";
        public const string Return_Request = "234234567";
        public const string Return = "180";
        public const string AR_Down_Payment_Request = "65308";
        public const string AR_Down_Payment_Invoice = "65300";
        public const string AR_Invoice = "133";
        public const string AR_InvoiceAndPayment = "60090";
        public const string AR_Credit_Memo = "179";
        public const string AR_Reserve_Invoice = "60091";
    }

    /// <summary>
    /// Groups two form type identifiers with one key string that is not a form type.
    /// </summary>
    internal class SAP_InventoryAddItemForms
    {
        //  SAP default Inventory Selection Criteria
        public const string Inventory_Items_Selection_Criteria = "1470000048";

        public const string Inventory_Import_from_Excel = "20004";

        /// <summary>
        /// Unlike the other constants, this is a word key, not a numeric form identifier.
        /// </summary>
        public const string SessionDataHolderMasterKey = "AddRevision";
    }
}
