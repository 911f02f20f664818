/*
 * Defines the header of a calendar template as a master-data user-defined object for SAP Business
 * One. The header has two text fields, a unique index on the template code, three find columns and
 * an authorization entry. CreateUDOTable and SetChildTables override UDOManager hooks. Each
 * private helper returns a new list that the UDOTable constructor takes. TemplateCode is the
 * header's unique key, and the line tables in this namespace carry the same field with the same
 * size of 20.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.CalendarTemplate
{
    [TableInstall]
    public partial class CalendarTemplateTable : UDOManager
    {
        public CalendarTemplateTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // One document authorization for this table, keyed by the inherited TableName and tied
            // to the UDO code. The bou_FullReadNone option offers full, read-only and no access as
            // the choices.
            var authorizationDocuments = new List<DocumentAuthorizationInfo>();
            authorizationDocuments.Add(new DocumentAuthorizationInfo(TableName
                            , "Resource Calendar Templates", "DORBEFEN_PSET",
                            SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode }));

            // The header is bott_MasterData, so its records are keyed by the table's Code column.
            // That is why a Code find column appears below. The braces that follow are an ordinary
            // block, not an initializer, so these settings run on the object after it is built.
            IUDOTable table = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterData, GetIndexes());
            {
                table.RegisteredUDOCode = UdoCode;
                table.RegisteredUDOName = UdoDescription;
                table.ArchiveTableName = ArchiveTableName;
                // Archive, cancel, close, default form and year transfer are turned off. Of the
                // flags set here, only delete, find and logging are allowed on template records.
                table.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
                table.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
                table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
                table.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
                // Places the document authorization above under a parent authorization entry that
                // uses the same full, read-only or none choice.
                table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizationDocuments);
            }
            return table;
        }

        protected override void SetChildTables()
        {
            // Names the three line tables as strings. nameof keeps only the simple class name, so
            // the first two entries read WorkingHoursTable and WorkingHoursExceptionsTable, the
            // same strings the employee calendar header adds.
            ChildTablesClasses.AddRange(new[] { nameof(WorkingHoursTable), nameof(WorkingHoursExceptionsTable), "HolidaysTable" });
        }

        /// <summary>
        /// TemplateCode, up to 20 characters, is the business key enforced by the unique index.
        /// TemplateName, up to 100 characters, is the display text.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            var fields = new List<IUDOField>();
            {
                var field = new UDOTableField();
                field.SetName("TemplateCode");
                field.SetDescription("Template Code");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
                field.SetEditSize(20);
                fields.Add(field);
            }
            {
                var field = new UDOTableField();
                field.SetName("TemplateName");
                field.SetDescription("Template Name");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
                field.SetEditSize(100);
                fields.Add(field);
            }
            return fields;
        }

        /// <summary>
        /// Find columns refer to database column names, which is why the user fields carry the U_
        /// prefix the platform adds. Code is the table's own key column.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();
            {
                var column = new UDOFindColumn();
                column.SetColumnAlias("Code");
                column.SetColumnDescription("Code");
                columns.Add(column);
            }
            {
                var column = new UDOFindColumn();
                column.SetColumnAlias("U_TemplateCode");
                column.SetColumnDescription("Template Code");
                columns.Add(column);
            }
            {
                var column = new UDOFindColumn();
                column.SetColumnAlias("U_TemplateName");
                column.SetColumnDescription("Template Name");
                columns.Add(column);
            }
            return columns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            // Unique key on TemplateCode alone: a second template with code A is rejected even if
            // its name differs.
            var primaryIndex = new UDOTableKey($"Index", TableName, new string[] { "TemplateCode" });
            primaryIndex.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            indexes.Add(primaryIndex);
            return indexes;
        }
    }
}
