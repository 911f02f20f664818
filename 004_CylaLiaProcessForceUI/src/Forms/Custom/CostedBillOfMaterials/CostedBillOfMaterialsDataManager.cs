/*
 * Moves bill-of-materials data between XML and SAP UI data tables. LoadData copies each XML Row's
 * cells into the matching data-table row, with rows numbered by their order in the document.
 * LoadBillOfMaterialsComponents builds a costing tree under one XML element by calling its Add
 * helpers in a fixed order: final product, raw materials, coproducts, scraps, then routing.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Items;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        [Log]
        public static void LoadData(XElement xml, DataTable dt)
        {
            var rowIndex = 0;

            // Descendants finds Row elements at any depth, in document order, so nested rows are
            // numbered too.
            var collection = xml.Descendants("Row");

            foreach (var node in collection)
            {
                LoadDataRow(node, dt, rowIndex);
                rowIndex++;
            }
                 
        }
        static void LoadDataRow(XElement row, DataTable dt, int rowIndex)
        {
            // Each Cell names its target column by ColumnUid, and its value is written as text
            // into that column of the given row.
            foreach (var cell in row.Descendants("Cell"))
            {
                var columnId = cell.Element("ColumnUid").Value;
                var colValue = cell.Element("Value").Value;
                dt.SetValue(columnId, rowIndex, colValue);
            }
        }

        [Log]
        public static void LoadBillOfMaterialsComponents(XElement rowElement, IBillOfMaterial sourceUdo, string costCategory = "000")
        {
            AddFinalProduct(rowElement, NodeType.FinalProduct, sourceUdo, costCategory);

            AddItemsGroups(rowElement, NodeType.RawMaterials, sourceUdo, costCategory);

            AddCoproductsGroups(rowElement, NodeType.Coproducts, sourceUdo, costCategory);

            AddScrapsGroups(rowElement, NodeType.Scraps, sourceUdo, costCategory);

            AddRouting(rowElement, sourceUdo);

        }


        [Log]
        public static void AddFinalProduct(XElement rowElement, NodeType nodeType, IBillOfMaterial udo, string costCategory)
        {
            // The using block disposes the costing recordset once its fields have been read.
            using (var rs = GetFinalProductCosting(udo.U_ItemCode, udo.U_Revision, costCategory, udo.U_WhsCode))
            {
                var fixOHSubTotal = (double)rs.Fields.Item("U_FixOHSubTotal").Value;
                var varOHSubTotal = (double)rs.Fields.Item("U_VarOHSubTotal").Value;
                var total = (double)rs.Fields.Item("U_Total").Value;
                var itemName = GetItemName(udo.U_ItemCode);
                var unitOfMeasure = GetItemUnitOfMeasure(udo.U_ItemCode);
                var warehouseCode = udo.U_WhsCode;

                // Columns that do not apply to the final product are left as empty strings.
                // Quantity is formatted with quantity accuracy, and the overhead and total amounts
                // with totals accuracy.
                var recordElement = CreateRecordElement(string.Empty, udo.U_ItemCode, itemName, warehouseCode, NodeType.FinalProduct.ToString(), udo.U_Revision, FormatStringNumeric(udo.U_Quantity, AccuracyType.QuantitiesAccuracy), unitOfMeasure, string.Empty, string.Empty, FormatStringNumeric(fixOHSubTotal, AccuracyType.TotalsAccuracy), FormatStringNumeric(varOHSubTotal, AccuracyType.TotalsAccuracy), FormatStringNumeric(total, AccuracyType.TotalsAccuracy), string.Empty);

                // AddFirst puts the final product record ahead of any children rowElement already
                // has.
                rowElement.AddFirst(recordElement);
            }
        }
    }
}
