/*
 * Declares the column layout of the user-defined lines table DORBEFEN_ITC7, described as costed
 * BOM lines for item costing. CreateUDOTable asks GetChildFields for the column definitions and
 * wraps them, in list order, in a UDOTable of type bott_MasterDataLines. That UDOTable's
 * registered UDO code and name repeat the table name, and it carries a fixed set of yes/no
 * capability flags. The columns fall into identifying text codes and line numbers, quantity and
 * resource-time values, and twenty price columns in four prefixed groups of five. SetChildTables
 * is overridden empty, so no child tables are declared beneath this one.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
    [TableInstall(2)]
    public class CostedBomLinesTable : UDOManager
    {
        /// <summary>
        /// The connection is passed to UDOManager unchanged; this class declares no fields of its
        /// own.
        /// </summary>
        public CostedBomLinesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Builds a new descriptor on every call and runs GetChildFields again each time, so any
        /// change to the columns belongs in GetChildFields.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The table name, registered UDO code and registered UDO name are all DORBEFEN_ITC7
            // and are kept identical here. Logging, archiving, deleting and closing are switched
            // on; find, cancel, year transfer and default-form creation are switched off, so no
            // default form is generated for this table. ArchiveTableName is taken from the
            // inherited property.
            return new UDOTable(GetChildFields(), "DORBEFEN_ITC7", "Item Costing: Costed BOM Lines", BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOCode = "DORBEFEN_ITC7",
                RegisteredUDOName = "DORBEFEN_ITC7",
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO
            };
        }

        /// <summary>
        /// Declares nothing, so this lines table has no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns 46 column definitions in the order they are added, with no name repeated. Each
        /// gets a name, a description and a type, plus an edit size for every alpha column and a
        /// subtype for every float column.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            var fields = new List<IUDOField>();

            // Each column needs its own UDOTableField: the list keeps a reference to the object,
            // so setting values on an instance already added would overwrite that column instead
            // of adding a new one.
            IUDOField childField = new UDOTableField();

            // LineLevel is the only numeric column, and the only one given neither an edit size
            // nor a subtype.
            childField.SetName("LineLevel");
            childField.SetDescription("Line Level");
            childField.SetType(BoFieldTypes.db_Numeric);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("LineType");
            childField.SetDescription("Line Type");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(16);
            fields.Add(childField);

            childField = new UDOTableField();

            // Guid, ParentGuid and ParentBomGuid share one 128-character alpha width, so a value
            // copied from one into another always fits; all three are text, not numeric keys.
            childField.SetName("Guid");
            childField.SetDescription("GUID");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(128);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ParentGuid");
            childField.SetDescription("Parent GUID");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(128);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ParentBomGuid");
            childField.SetDescription("Parent BOM GUID");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(128);
            fields.Add(childField);

            childField = new UDOTableField();

            // BomCode, ParentBomCode and ItemCode allow 50 characters, while RtgCode, OprCode,
            // RscCode and RevCode allow 20; a longer code does not fit its column.
            childField.SetName("BomCode");
            childField.SetDescription("Bill of Materials Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(50);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ParentBomCode");
            childField.SetDescription("Parent Bill of Materials Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(50);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("BomItemType");
            childField.SetDescription("Bill of Materials' Item Type");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(4);
            fields.Add(childField);

            childField = new UDOTableField();

            // BomLineNo, RtgLineNo, OprLineNo, SequenceNo and CostingPriceListId are stored as
            // 11-character text rather than numbers. Eleven characters hold the decimal text of
            // any 32-bit signed integer, since -2147483648 is exactly 11 characters long. Because
            // they are text, sorting them puts "10" before "9".
            childField.SetName("BomLineNo");
            childField.SetDescription("Bill of Materials' Line no.");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(11);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RtgLineNo");
            childField.SetDescription("Routing Line No.");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(11);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("OprLineNo");
            childField.SetDescription("Operation Line No.");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(11);
            fields.Add(childField);

            childField = new UDOTableField();

            // SequenceNo is the only alpha column that sets a subtype, and it sets st_None
            // explicitly.
            childField.SetName("SequenceNo");
            childField.SetDescription("Sequence No.");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetSubType(BoFldSubTypes.st_None);
            childField.SetEditSize(11);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ItemCode");
            childField.SetDescription("Item Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(50);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RtgCode");
            childField.SetDescription("Routing Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(20);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("OprCode");
            childField.SetDescription("Operation Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(20);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RscCode");
            childField.SetDescription("Resource Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(20);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RevCode");
            childField.SetDescription("Revision Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(20);
            fields.Add(childField);

            childField = new UDOTableField();

            // Eight characters here, whereas OverheadCostsTable gives its WhsCode 30. A warehouse
            // value from that table longer than 8 characters does not fit in this one.
            childField.SetName("WhsCode");
            childField.SetDescription("Warehouse Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(8);
            fields.Add(childField);

            childField = new UDOTableField();

            // QuantityEx and RscTimeQty are floats with the st_Quantity subtype, unlike the
            // st_Price subtype used by all twenty cost columns.
            childField.SetName("QuantityEx");
            childField.SetDescription("Quantity");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("InventoryUoM");
            childField.SetDescription("Inventory UoM");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(100);
            fields.Add(childField);

            childField = new UDOTableField();

            // RscTime and RscTimeInSec are both 32-character text, not numbers, so code reading
            // the seconds value has to parse it. RscTimeRate is text of at most 3 characters.
            childField.SetName("RscTime");
            childField.SetDescription("Resource Time");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(32);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RscTimeInSec");
            childField.SetDescription("Resource Time in Seconds");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(32);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RscTimeQty");
            childField.SetDescription("Resource Time Quantity");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("RscTimeRate");
            childField.SetDescription("Resource Time Rate");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(3);
            fields.Add(childField);

            childField = new UDOTableField();

            // CostingType allows at most 4 characters, the same width as BomItemType.
            childField.SetName("CostingType");
            childField.SetDescription("Costing Type");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(4);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("CostingPriceListId");
            childField.SetDescription("Costing Price List ID");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(11);
            fields.Add(childField);

            childField = new UDOTableField();

            // The cost columns come in four groups prefixed ATL, LL, CA and TC. Each group holds
            // Material, Resources, fixed O/H, variable O/H and Total in that order, all floats
            // with subtype st_Price. Nothing here computes or checks the Total columns; they are
            // stored like any other value.
            childField.SetName("ATLMaterialEx");
            childField.SetDescription("ATL Material");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ATLResourcesEx");
            childField.SetDescription("ATL Resources");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ATLFixOHEx");
            childField.SetDescription("ATL Fixed O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ATLVarOHEx");
            childField.SetDescription("ATL Variable O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("ATLTotalEx");
            childField.SetDescription("ATL Total");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            // LL group, same five columns and types as the ATL group.
            childField.SetName("LLMaterialEx");
            childField.SetDescription("LL Material");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("LLResourcesEx");
            childField.SetDescription("LL Resources");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("LLFixOHEx");
            childField.SetDescription("LL Fixed O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("LLVarOHEx");
            childField.SetDescription("LL Variable O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("LLTotalEx");
            childField.SetDescription("LL Total");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            // CA group, same five columns and types as the ATL group.
            childField.SetName("CAMaterialEx");
            childField.SetDescription("CA Material");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("CAResourcesEx");
            childField.SetDescription("CA Resources");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("CAFixOHEx");
            childField.SetDescription("CA Fixed O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("CAVarOHEx");
            childField.SetDescription("CA Variable O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("CATotalEx");
            childField.SetDescription("CA Total");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            // TC group, the last five columns, with the same layout as the ATL group.
            childField.SetName("TCMaterialEx");
            childField.SetDescription("TC Material");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("TCResourcesEx");
            childField.SetDescription("TC Resources");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("TCFixOHEx");
            childField.SetDescription("TC Fixed O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("TCVarOHEx");
            childField.SetDescription("TC Variable O/H");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("TCTotalEx");
            childField.SetDescription("TC Total");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            // Goes back to CreateUDOTable, which passes it straight into the UDOTable constructor.
            return fields;
        }
    }
}
