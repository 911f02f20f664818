/*
 * Declares a table that is not bound to a document object and uses an auto-incremented key. Each
 * row links a recommendation code to a base document entry, number and line, with document type,
 * item, revision, item type and quantity, plus two version strings. No child tables or index keys
 * are declared. The recommendation code is the only find column, so the find dialog searches by
 * that value alone.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.MRPLink
{
    [TableInstall(1)]
    public partial class MRPLinkTable : UDOManager
    {
        public MRPLinkTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// bott_NoObjectAutoIncrement gives each row an automatically incremented code, so no
        /// caller-supplied key is needed. RegisteredUDOCode, the archive name and the Can flags are
        /// still set, as on the forecast header.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription,
                                              BoUTBTableType.bott_NoObjectAutoIncrement, GetHeaderKeys());
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            // Unlike ForecastTable, archive and close are enabled here. Cancel, the default form
            // and year transfer stay off.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;

            return udoTable;
        }

        protected override void SetChildTables()
        {
            // Adds an empty array, which leaves ChildTablesClasses without entries from this
            // table.
            ChildTablesClasses.AddRange(new string[0]);
        }

        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();

            // PFVersion and PFDBVersion are 50-character text fields declared on each row.
            var pfVersioncode = new UDOTableField();
            pfVersioncode.SetName("PFVersion");
            pfVersioncode.SetDescription("Pf Version");
            pfVersioncode.SetType(BoFieldTypes.db_Alpha);
            pfVersioncode.SetEditSize(50);
            columns.Add(pfVersioncode);

            IUDOField pfdbVersioncode = new UDOTableField();
            pfdbVersioncode.SetName("PFDBVersion");
            pfdbVersioncode.SetDescription("PF DB Version");
            pfdbVersioncode.SetType(BoFieldTypes.db_Alpha);
            pfdbVersioncode.SetEditSize(50);
            columns.Add(pfdbVersioncode);

            // The field name RecomendationCode must stay in step with the U_RecomendationCode
            // alias in GetFindColumns.
            var recommendationCode = new UDOTableField();
            recommendationCode.SetName("RecomendationCode");
            recommendationCode.SetDescription("RecomendationCode");
            recommendationCode.SetType(BoFieldTypes.db_Alpha);
            recommendationCode.SetEditSize(50);
            columns.Add(recommendationCode);

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("ItemCode");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(100);
            columns.Add(itemCode);

            var revision = new UDOTableField();
            revision.SetName("Revision");
            revision.SetDescription("Revision");
            revision.SetType(BoFieldTypes.db_Alpha);
            revision.SetEditSize(100);
            columns.Add(revision);

            var docType = new UDOTableField();
            docType.SetName("DocumentType");
            docType.SetDescription("Docuent Type");
            docType.SetType(BoFieldTypes.db_Alpha);
            docType.SetEditSize(100);
            columns.Add(docType);

            // BaseDocEntry and BaseDocLine allow 10 digits and BaseDocNum allows 11. The 10
            // matches BaseDocEntry in OrderRecomendationLinksTable.
            var baseEntry = new UDOTableField();
            baseEntry.SetName("BaseDocEntry");
            baseEntry.SetDescription("BaseDocEntry");
            baseEntry.SetType(BoFieldTypes.db_Numeric);
            baseEntry.SetEditSize(10);
            columns.Add(baseEntry);

            IUDOField baseDocNum = new UDOTableField();
            baseDocNum.SetName("BaseDocNum");
            baseDocNum.SetDescription("Document Number");
            baseDocNum.SetType(BoFieldTypes.db_Numeric);
            baseDocNum.SetEditSize(11);
            columns.Add(baseDocNum);

            var baseLineNum = new UDOTableField();
            baseLineNum.SetName("BaseDocLine");
            baseLineNum.SetDescription("BaseDocLine");
            baseLineNum.SetType(BoFieldTypes.db_Numeric);
            baseLineNum.SetEditSize(10);
            columns.Add(baseLineNum);

            // Quantity sets an edit size of 11 alongside the quantity subtype, where RowsTable's
            // quantity sets none.
            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            quantity.SetEditSize(11);
            columns.Add(quantity);

            // ItemType is text limited to 10 characters.
            var itemType = new UDOTableField();
            itemType.SetName("ItemType");
            itemType.SetDescription("Item Type");
            itemType.SetType(BoFieldTypes.db_Alpha);
            itemType.SetEditSize(10);
            columns.Add(itemType);

            return columns;
        }

        /// <summary>
        /// Only U_RecomendationCode is searchable. The alias is the field name from
        /// GetHeaderColumns with the U_ prefix, so both spellings must change together.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();
            var recommendationCode = new UDOFindColumn();
            recommendationCode.SetColumnAlias("U_RecomendationCode");
            recommendationCode.SetColumnDescription("RecomendationCode");
            columns.Add(recommendationCode);
            return columns;
        }

        /// <summary>
        /// Returns no keys, so this table declares no uniqueness over recommendation code or base
        /// document.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
