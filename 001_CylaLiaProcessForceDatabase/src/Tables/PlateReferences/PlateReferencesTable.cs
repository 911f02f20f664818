/*
 * Defines the plate-reference header: a document-type table that ties a reference to another
 * document through DocumentType, DocEntry and an IsDraft flag. CreateUDOTable combines the header
 * fields and three find columns into a bott_Document UDOTable registered as DORBEFEN_OPLR, with
 * archive, close, delete, find, log, year transfer and a default form switched on and cancel
 * switched off. SetChildTables names the line tables that hang beneath it, among them the
 * required-items, picked-items and used-license-plate tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;
using SAPbobsCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Database.Tables.PlateReferences
{
    [TableInstall]
    public class PlateReferencesTable : UDOManager
    {
        public PlateReferencesTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Unlike the line tables, the header passes find columns to UDOTable and uses
        /// HEADER_TABLE_DESCRIPTION instead of TableDescription.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForHeaderTable();
            var columns = CreateFindColumnsList();

            return new UDOTable(fields, columns, "DORBEFEN_OPLR", HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_Document)
            {
                RegisteredUDOName = "DORBEFEN_OPLR",
                RegisteredUDOCode = "DORBEFEN_OPLR",
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tYES,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_APLR"
            };
        }

        /// <summary>
        /// Each alias is a header field with the U_ prefix that user fields carry, so renaming a
        /// field in CreateFieldsForHeaderTable means updating its alias here too.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var columns = new List<IUDOFindColumn>();

            var column = new UDOFindColumn();
            column.SetColumnAlias("U_DocumentType");
            column.SetColumnDescription("Object Type");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_DocEntry");
            column.SetColumnDescription("DocEntry");
            columns.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_IsDraft");
            column.SetColumnDescription("Is Draft");
            columns.Add(column);

            return columns;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();
            IUDOField uDOField;

            uDOField = new UDOTableField();
            uDOField.SetName("DocumentType");
            uDOField.SetDescription("Document Type");
            uDOField.SetEditSize(20);
            uDOField.SetType(BoFieldTypes.db_Alpha);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("DocEntry");
            uDOField.SetDescription("DocEntry");
            uDOField.SetEditSize(11);
            uDOField.SetType(BoFieldTypes.db_Numeric);
            // DocEntry is the only field here marked as primary key. It is numeric with up to 11
            // digits.
            uDOField.SetPrimaryKey(true);
            fields.Add(uDOField);

            uDOField = new UDOTableField();
            uDOField.SetName("IsDraft");
            uDOField.SetDescription("Is Draft");
            uDOField.SetEditSize(1);
            uDOField.SetType(BoFieldTypes.db_Alpha);
            // The labels are translated when this method runs, so they appear in the language that
            // is active at install time. The stored values stay Y and N, and N is the default.
            uDOField.ValidValuesMD = new Dictionary<string, string>
            {
                {"Y",Translation.GetTranslatedMessage("Yes")},
                {"N",Translation.GetTranslatedMessage("No")},
            };
            uDOField.DefaultValue = "N";
            fields.Add(uDOField);

            return fields;
        }

        /// <summary>
        /// Children are listed by class name via nameof, which keeps the strings correct if a class
        /// is renamed. Four child classes are listed.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[]
            {
                nameof(PlateReferencesRequiredItemsTable),
                nameof(PlateReferencesPickedItemsTable),
                nameof(PlateReferencesRelationsTable),
                nameof(PlateReferencesUsedLicensePlates),
            });
        }
    }
}
