/*
 * Defines the labour group master-data object "CT_PC_OLGR", which has one user field, the group
 * type. CreateUDOTable pairs that field with three find columns and registers name and code under
 * the same literal. It allows archive (into "CT_PC_ALGR"), close, find and log, but not delete,
 * cancel or series management. No keys or child tables are defined.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Tools;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ProductionCosting
{
    [TableInstall]
    public partial class LabourGroupTable : UDOManager
    {
        public LabourGroupTable(IUIDIConnection connection)
            : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            var headerFields = CreateFieldsForHeaderTable();

            var aliases = CreateFindColumnsList();

            // No key list is passed, so GrpType is neither indexed nor forced unique. The same
            // literal is reused for the registered name and code.
            IUDOTable udo = new UDOTable(headerFields, aliases, "CT_PC_OLGR", HEADER_TABLE_NAME, BoUTBTableType.bott_MasterData);

            // Needs to be set in order to search for registeredUdo
            udo.RegisteredUDOName = "CT_PC_OLGR";
            udo.RegisteredUDOCode = "CT_PC_OLGR";

            udo.CanArchive = BoYesNoEnum.tYES;
            udo.CanCancel = BoYesNoEnum.tNO;
            udo.CanClose = BoYesNoEnum.tYES;
            udo.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udo.CanDelete = BoYesNoEnum.tNO;
            udo.CanFind = BoYesNoEnum.tYES;
            udo.CanLog = BoYesNoEnum.tYES;
            udo.CanYearTransfer = BoYesNoEnum.tNO;
            udo.ManageSeries = BoYesNoEnum.tNO;

            udo.ArchiveTableName = "CT_PC_ALGR";

            return udo;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> aliases = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            // Each of the three search columns carries its own description in the choose list.
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Labour Group Code");
            aliases.Add(column);

            column = new UDOFindColumn();
            // Code and Name are not among the declared fields, so these aliases refer to the
            // table's own columns rather than user fields.
            column.SetColumnAlias("Name");
            column.SetColumnDescription("Labour Group Name");
            aliases.Add(column);

            column = new UDOFindColumn();
            // Only the user field is addressed with the "U_" prefix in its alias.
            column.SetColumnAlias("U_GrpType");
            column.SetColumnDescription("Labour group type");
            aliases.Add(column);

            return aliases;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> headerFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("GrpType");
            field.SetDescription("Labour group type");
            field.SetType(BoFieldTypes.db_Alpha);
            // Group type is a single character, and no valid-value list is attached to it here.
            field.SetEditSize(1);
            headerFields.Add(field);

            return headerFields;
        }

        protected override void SetChildTables()
        {

        }
    }
}
