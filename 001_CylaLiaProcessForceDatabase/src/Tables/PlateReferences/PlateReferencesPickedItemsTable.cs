/*
 * Defines the picked-items lines table of a plate reference: each row holds an item and its batch,
 * serial or license-plate details plus a picked quantity. When the base class asks for it,
 * CreateUDOTable builds the field list with CreateFieldsForTable and wraps it in a UDOTable of
 * type bott_DocumentLines, registered under code DORBEFEN_PLR2 with archiving into DORBEFEN_APLR2.
 * PlateReferencesTable lists this class among its children, so these rows hang under a
 * plate-reference header.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlateReferences
{
    [TableInstall]
    public class PlateReferencesPickedItemsTable : UDOManager
    {
        public PlateReferencesPickedItemsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Builds the whole definition on each call, so changes to the fields below are picked up
        /// the next time the base class requests the table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            // The table name, registered UDO name and code are all the same literal. If you change
            // one, keep the others and the archive name in step.
            return new UDOTable(fields, "DORBEFEN_PLR2", TableDescription, BoUTBTableType.bott_DocumentLines)
            {
                RegisteredUDOName = "DORBEFEN_PLR2",
                RegisteredUDOCode = "DORBEFEN_PLR2",
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_APLR2"
            };
        }

        /// <summary>
        /// Left empty because this lines table has no child tables of its own.
        /// </summary>
        protected override void SetChildTables() { }

        /// <summary>
        /// Builds a fresh list in which each field gets its own UDOTableField instance. The
        /// uDOField variable is only reassigned and never shared between entries. List order is the
        /// order the fields are declared in.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField uDOField;

            uDOField = new UDOTableField();
            uDOField.SetName("ItemCode");
            uDOField.SetDescription("Item Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(50);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("LicPlateItemCode");
            uDOField.SetDescription("License Plate's Item Code");
            // Despite its name, this field is numeric with room for 10 digits, not an alphanumeric
            // item code like ItemCode above.
            uDOField.SetType(BoFieldTypes.db_Numeric);
            uDOField.SetEditSize(10);
            fields.Add(uDOField);


            uDOField = new UDOTableField();
            uDOField.SetName("BatchNo");
            uDOField.SetDescription("Batch No.");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(36);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("SerialNo");
            uDOField.SetDescription("Serial No.");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(32);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("SnSysNumber");
            uDOField.SetDescription("System Serial Number");
            uDOField.SetType(BoFieldTypes.db_Numeric);
            uDOField.SetEditSize(11);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("SnDistNumber");
            uDOField.SetDescription("Internal Serial Number");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(32);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("SnMnfNumber");
            uDOField.SetDescription("Manufacturer Serial Number");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(32);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("SnLotNumber");
            uDOField.SetDescription("Batch ID");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(32);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("BnDistNumber");
            uDOField.SetDescription("Batch Number");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(36);
            fields.Add(uDOField);

            // Quantity is the only float field here. It uses the st_Quantity subtype instead of an
            // edit size, so its precision follows the company's quantity decimals.
            uDOField = new UDOTableField();
            uDOField.SetName("Quantity");
            uDOField.SetDescription("Quantity");
            uDOField.SetType(BoFieldTypes.db_Float);
            uDOField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(uDOField);

            // A single-character flag. Unlike IsDraft in the header, no valid-values list limits
            // what it may hold.
            uDOField = new UDOTableField();
            uDOField.SetName("Issued");
            uDOField.SetDescription("Issued");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(1);
            fields.Add(uDOField);

            // Both license-plate fields allow only 8 characters, much shorter than the
            // 50-character ItemCode.
            uDOField = new UDOTableField();
            uDOField.SetName("LplCode");
            uDOField.SetDescription("License Plate Code");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("LplsPath");
            uDOField.SetDescription("License Plate Path");
            uDOField.SetType(BoFieldTypes.db_Alpha);
            uDOField.SetEditSize(8);
            fields.Add(uDOField);

            return fields;
        }
    }
}
