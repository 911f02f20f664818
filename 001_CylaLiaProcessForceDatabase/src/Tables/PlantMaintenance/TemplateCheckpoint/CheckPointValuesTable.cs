using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// The values of a template checkpoint: the second child the checkpoint lists. The checkpoint
    /// screen writes the follow-up maintenance order of a row (template, status and priority) when
    /// a template is chosen on the values tab; nothing else of a row is read or written.
    /// </summary>
    [TableInstall(2)]
    public partial class CheckPointValuesTable : UDOManager
    {
        public CheckPointValuesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Lines of a master-data object, as the checkpoint header is master data.
            var table = new UDOTable(CreateFieldsForTable(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            return table;
        }

        /// <summary>
        /// A lines table has no children of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // As the findings' follow-up columns: the screen fills the status and priority columns
            // of both matrices with the same lists as the header's combos.
            var templateMO = new UDOTableField();
            templateMO.SetName("TemplateMO");
            templateMO.SetDescription("Template Maintenance Order");
            templateMO.SetType(BoFieldTypes.db_Alpha);
            templateMO.SetEditSize(100);
            fields.Add(templateMO);

            var moStatus = new UDOTableField();
            moStatus.SetName("MOStatus");
            moStatus.SetDescription("Maintenance Order Status");
            moStatus.SetType(BoFieldTypes.db_Alpha);
            moStatus.SetEditSize(100);
            fields.Add(moStatus);

            var moPriority = new UDOTableField();
            moPriority.SetName("MOPriority");
            moPriority.SetDescription("Maintenance Order Priority");
            moPriority.SetType(BoFieldTypes.db_Alpha);
            moPriority.SetEditSize(100);
            fields.Add(moPriority);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
