/*
 * Builds a lines-type table for the scenario object under the literal DORBEFEN_SCE5, which serves
 * as the table name, UDO name and UDO code alike, with archiving into DORBEFEN_ASCE5.
 * CreateFieldsForTable supplies one text column for the document type and seven one-character
 * flags, each defaulting to N. SetChildTables registers nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    /// <summary>
    /// A line table of the scenario object, stored as DORBEFEN_SCE5. Each row names a document type
    /// and the dimensions the run extracts from it.
    /// </summary>
    [TableInstall()]
    public class MRPExtractedDocuments : UDOManager
    {
        public MRPExtractedDocuments(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> table = CreateFieldsForTable();
            // bott_MasterDataLines makes this a line table of a master-data object rather than a
            // standalone object.
            IUDOTable uDOTable = new UDOTable(table, "DORBEFEN_SCE5", TableDescription, BoUTBTableType.bott_MasterDataLines);
            uDOTable.RegisteredUDOName = "DORBEFEN_SCE5";
            uDOTable.RegisteredUDOCode = "DORBEFEN_SCE5";
            // Archiving is the only capability set here, and it has its own archive table. The
            // other capability flags keep their UDOTable defaults.
            uDOTable.CanArchive = BoYesNoEnum.tYES;
            uDOTable.ArchiveTableName = "DORBEFEN_ASCE5";
            return uDOTable;
        }
        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            // DocType is free text of up to 100 characters, and the remaining columns are per-row
            // switches.
            var retVal = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("DocType");
            field.SetDescription("DocType");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            retVal.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("ExtractClassification");
            field2.SetDescription("ExtractClassification");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(1);
            // Each flag starts as N, so a row saved without explicit values has every flag set to
            // N.
            field2.DefaultValue = "N";
            retVal.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("ExtractProject");
            field3.SetDescription("ExtractProject");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(1);
            field3.DefaultValue = "N";
            retVal.Add(field3);

            IUDOField field4 = new UDOTableField();
            // ExtractOcrCode is described as OcrCode, while ExtractOcrCode2 to ExtractOcrCode5 are
            // described as costing codes 2 to 5. Those four set the edit size before the type, the
            // reverse of the other fields.
            field4.SetName("ExtractOcrCode");
            field4.SetDescription("Extract OcrCode");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(1);
            field4.DefaultValue = "N";
            retVal.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("ExtractOcrCode2");
            field5.SetDescription("Extract Costing Code 2");
            field5.SetEditSize(1);
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.DefaultValue = "N";
            retVal.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("ExtractOcrCode3");
            field6.SetDescription("Extract Costing Code 3");
            field6.SetEditSize(1);
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.DefaultValue = "N";
            retVal.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("ExtractOcrCode4");
            field7.SetDescription("Extract Costing Code 4");
            field7.SetEditSize(1);
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.DefaultValue = "N";
            retVal.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("ExtractOcrCode5");
            field8.SetDescription("Extract Costing Code 5");
            field8.SetEditSize(1);
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.DefaultValue = "N";
            retVal.Add(field8);

            // Eight fields are returned: DocType plus the seven flags.
            return retVal;
        }
    }
}
