/*
 * Defines a master-data lines table that records relations between lines of the wizard. Each row
 * holds a from-line number and a to-line number, the target line again as text, the target's line
 * type, an item code and revision, a quantity and a one-character relation type. CreateUDOTable
 * builds the field list through CreateFieldsForTable, then names and registers the table and turns
 * on archiving to ARCHIVE_TABLE_NAME. SetChildTables adds nothing, so this table has no tables
 * nested under it.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    [global::CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public class ManufacturingOrderWizardOrdersRelationsTable : UDOManager
    {
        public ManufacturingOrderWizardOrdersRelationsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The bott_MasterDataLines type makes this a lines table rather than a standalone one.
            // ManufacturingOrderWizardTable.SetChildTables lists it by class name as one of its
            // children.
            var table = new UDOTable(fields, "DORBEFEN_MOW3", TableDescription,
                                               global::SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_MOW3";
            table.RegisteredUDOCode = "DORBEFEN_MOW3";
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> FieldsList = new List<IUDOField>();

            IUDOField FromLineNum = new UDOTableField();
            FromLineNum.SetName("FromLineNum");
            FromLineNum.SetDescription("From LineNum");
            FromLineNum.SetType(BoFieldTypes.db_Numeric);
            FromLineNum.SetEditSize(11);
            FieldsList.Add(FromLineNum);

            IUDOField ToLineNum = new UDOTableField();
            ToLineNum.SetName("ToLineNum");
            ToLineNum.SetDescription("To LineNum");
            ToLineNum.SetType(BoFieldTypes.db_Numeric);
            ToLineNum.SetEditSize(11);
            FieldsList.Add(ToLineNum);

            // ToMORLineNum is stored as alpha text of up to 10 characters. The two line-number
            // fields above are numeric, so comparing this field with them needs a conversion.
            IUDOField ToMORLineNum = new UDOTableField();
            ToMORLineNum.SetName("ToMORLineNum");
            ToMORLineNum.SetDescription("ToMORULineNum");
            ToMORLineNum.SetType(BoFieldTypes.db_Alpha);
            ToMORLineNum.SetEditSize(10);
            FieldsList.Add(ToMORLineNum);

            IUDOField ToLineType = new UDOTableField();
            ToLineType.SetName("ToLineType");
            ToLineType.SetDescription("ToLineType");
            ToLineType.SetType(BoFieldTypes.db_Alpha);
            ToLineType.SetEditSize(10);
            FieldsList.Add(ToLineType);

            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("ItemCode");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            FieldsList.Add(ItemCode);

            IUDOField Revision = new UDOTableField();
            Revision.SetName("Revision");
            Revision.SetDescription("Revision");
            Revision.SetType(BoFieldTypes.db_Alpha);
            Revision.SetEditSize(20);
            FieldsList.Add(Revision);

            IUDOField Quantity = new UDOTableField();
            Quantity.SetName("Quantity");
            Quantity.SetDescription("Quantity");
            Quantity.SetType(BoFieldTypes.db_Float);
            Quantity.SetSubType(BoFldSubTypes.st_Quantity);
            FieldsList.Add(Quantity);

            // RelationType holds a single character and defaults to "D" when no value is given. It
            // declares no valid-values list, so this definition alone places no limit on which
            // character is stored.
            IUDOField RelationType = new UDOTableField();
            RelationType.SetName("RelationType");
            RelationType.SetDescription("Relation Type");
            RelationType.SetType(BoFieldTypes.db_Alpha);
            RelationType.DefaultValue = "D";
            RelationType.SetEditSize(1);
            FieldsList.Add(RelationType);

            return FieldsList;
        }
    }
}
