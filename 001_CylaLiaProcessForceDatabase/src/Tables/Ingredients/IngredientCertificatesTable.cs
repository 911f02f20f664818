/*
 * Defines the certificate line table attached to each ingredient master record, with one row per
 * certificate from a business partner. CreateUDOTable passes the column list from GetChildFields
 * to a master-data-lines UDOTable, together with the inherited table name, description, object
 * code and archive name. It also enables logging, so changes to the lines are recorded. The column
 * layout mirrors the specification line table and adds a classification code column.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    [TableInstall]
    public partial class IngredientCertificatesTable : UDOManager
    {
        public IngredientCertificatesTable(IUIDIConnection connection) : base(connection)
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
        /// Builds eight columns in the order listed: partner, number, date, status, status date,
        /// attachment, remarks and classification code.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            field.SetName("BPCode");
            field.SetDescription("BP Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            // Twenty characters for the business partner code, the same width the specification
            // line table uses.
            field.SetEditSize(20);
            fieldsCol.Add(field);

            IUDOField certNumField = new UDOTableField();
            certNumField.SetName("CertNum");
            certNumField.SetDescription("Certificate Number");
            certNumField.SetType(BoFieldTypes.db_Alpha);
            certNumField.SetSubType(BoFldSubTypes.st_None);
            // 254 is the widest alphanumeric size used in these tables; longer free text goes into
            // memo columns such as Remarks.
            certNumField.SetEditSize(254);
            fieldsCol.Add(certNumField);

            IUDOField certDateField = new UDOTableField();
            certDateField.SetName("CertDate");
            certDateField.SetDescription("Certificate Date");
            // Date columns take no edit size, because the date type alone fixes their storage.
            certDateField.SetType(BoFieldTypes.db_Date);
            certDateField.SetSubType(BoFldSubTypes.st_None);
            fieldsCol.Add(certDateField);

            IUDOField statField = new UDOTableField();
            statField.SetName("Status");
            statField.SetDescription("Status");
            statField.SetType(BoFieldTypes.db_Alpha);
            statField.SetSubType(BoFldSubTypes.st_None);
            // Two characters, so the status is kept as a short code rather than as a word.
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
            // A memo column with the link subtype, so the attachment reference is not capped at
            // the 254 characters of an alphanumeric field.
            attachField.SetSubType(BoFldSubTypes.st_Link);
            fieldsCol.Add(attachField);

            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            remarksField.SetType(BoFieldTypes.db_Memo);
            fieldsCol.Add(remarksField);

            IUDOField classCodeField = new UDOTableField();
            classCodeField.SetName("ClassCode");
            classCodeField.SetDescription("Classification Code");
            classCodeField.SetType(BoFieldTypes.db_Alpha);
            classCodeField.SetSubType(BoFldSubTypes.st_None);
            // Has the same name and 20-character width as the ClassCode column of the
            // classification line table, so values can be matched between the two.
            classCodeField.SetEditSize(20);
            fieldsCol.Add(classCodeField);

            return fieldsCol;
        }
    }
}
