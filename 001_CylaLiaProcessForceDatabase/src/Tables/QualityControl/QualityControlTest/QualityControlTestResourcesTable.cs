/*
 * Declares the document-lines table that lists the resources on a QC test. It mirrors the items
 * table, but the first column is a 20-character resource code instead of an item code. Planned and
 * actual quantities, a warehouse code and remarks follow. CreateUDOTable builds the UDOTable from
 * DefineChildFields without an index and sets the registration, archive, logging and archiving
 * values.
 */
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;
    using System.Collections.Generic;

    [TableInstall]
    public partial class QualityControlTestResourcesTable : UDOManager
    {
        public QualityControlTestResourcesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // No index is passed, so rows are not unique by resource code.
            var result = new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.ArchiveTableName = ArchiveTableName;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tYES;
            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            var result = new List<IUDOField>();
            IUDOField rscCode = new UDOTableField();
            rscCode.SetName("RscCode");
            rscCode.SetDescription("Resource Code");
            rscCode.SetType(BoFieldTypes.db_Alpha);
            // Resource codes are capped at 20 characters, against 50 for item codes in the items
            // table.
            rscCode.SetEditSize(20);
            result.Add(rscCode);

            IUDOField warehouse = new UDOTableField();
            warehouse.SetName("WhsCode");
            warehouse.SetDescription("Warehouse Code");
            warehouse.SetType(BoFieldTypes.db_Alpha);
            // The warehouse code uses the same 8-character limit as the items table.
            warehouse.SetEditSize(8);
            result.Add(warehouse);

            IUDOField plannedQty = new UDOTableField();
            plannedQty.SetName("PlannedQty");
            plannedQty.SetDescription("Planned Quantity");
            plannedQty.SetType(BoFieldTypes.db_Float);
            // Both quantities use the float quantity subtype. No relation between planned and
            // actual is enforced here.
            plannedQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(plannedQty);

            IUDOField actualQty = new UDOTableField();
            actualQty.SetName("ActualQty");
            actualQty.SetDescription("Actual Qty");
            actualQty.SetType(BoFieldTypes.db_Float);
            actualQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(actualQty);

            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            // Remarks is stored as memo, so no edit size is set.
            result.Add(remarks);

            return result;
        }
    }
}
