/*
 * Defines the specification line table of the ingredient master data object, with one row per
 * specification from a business partner. CreateUDOTable wraps the GetChildFields columns in a
 * master-data-lines UDOTable named from the inherited properties and enables logging.
 * SetChildTables is empty since line tables have no children. The columns match the certificate
 * line table one for one, apart from the number and date names and the absence of a classification
 * code.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    [TableInstall]
    public partial class IngredientSpecificationsTable : UDOManager
    {
        public IngredientSpecificationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable UDOTable = new UDOTable(GetChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
            UDOTable.RegisteredUDOCode = UdoCode;
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.ArchiveTableName = ArchiveTableName;
            UDOTable.CanLog = BoYesNoEnum.tYES;
            return UDOTable;
        }

        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Builds seven columns in the order listed: partner, number, date, status, status date,
        /// attachment and remarks.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            field.SetName("BPCode");
            field.SetDescription("BP Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            // Twenty characters for the business partner code, as in the certificate line table.
            field.SetEditSize(20);
            fieldsCol.Add(field);

            IUDOField specNumField = new UDOTableField();
            specNumField.SetName("SpecNum");
            specNumField.SetDescription("Specification Number");
            specNumField.SetType(BoFieldTypes.db_Alpha);
            specNumField.SetSubType(BoFldSubTypes.st_None);
            // 254 characters, the widest alphanumeric size in these tables; the certificate number
            // uses the same width.
            specNumField.SetEditSize(254);
            fieldsCol.Add(specNumField);

            IUDOField specDateField = new UDOTableField();
            specDateField.SetName("SpecDate");
            specDateField.SetDescription("Specification Date");
            specDateField.SetType(BoFieldTypes.db_Date);
            // Date columns take no edit size; the type alone fixes how they are stored.
            specDateField.SetSubType(BoFldSubTypes.st_None);
            fieldsCol.Add(specDateField);

            IUDOField statField = new UDOTableField();
            statField.SetName("Status");
            statField.SetDescription("Status");
            statField.SetType(BoFieldTypes.db_Alpha);
            statField.SetSubType(BoFldSubTypes.st_None);
            // A two-character status code, the same width as the certificate status.
            statField.SetEditSize(2);
            fieldsCol.Add(statField);

            IUDOField statDateField = new UDOTableField();
            statDateField.SetName("StatDate");
            statDateField.SetDescription("Status Date");
            statDateField.SetType(BoFieldTypes.db_Date);
            statDateField.SetSubType(BoFldSubTypes.st_None);
            fieldsCol.Add(statDateField);

            IUDOField attachField = new UDOTableField();
            attachField.SetName("Attachment");
            attachField.SetDescription("Attachment");
            attachField.SetType(BoFieldTypes.db_Memo);
            // The link subtype on a memo column keeps the attachment reference free of the
            // 254-character alphanumeric limit.
            attachField.SetSubType(BoFldSubTypes.st_Link);
            fieldsCol.Add(attachField);

            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            remarksField.SetType(BoFieldTypes.db_Memo);
            fieldsCol.Add(remarksField);

            return fieldsCol;
        }
    }
}
