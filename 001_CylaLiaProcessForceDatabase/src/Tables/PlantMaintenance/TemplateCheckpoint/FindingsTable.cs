using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// The findings of a template checkpoint: the first child the checkpoint lists. Its fields are
    /// the ones the checkpoint screen fills when it imports findings (code, description, class,
    /// category and general flag of the inspection finding, plus the user's selection and the
    /// follow-up maintenance order data of the row), and that the inspection and meter reading
    /// screens read back (U_FindCode and U_Description of the rows whose U_Select is "Y").
    /// </summary>
    [TableInstall(2)]
    public partial class FindingsTable : UDOManager
    {
        public FindingsTable(IUIDIConnection connection) : base(connection)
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

            // Code of the inspection finding (the Code of @DORBEFEN_OIFN the import reads).
            var findCode = new UDOTableField();
            findCode.SetName("FindCode");
            findCode.SetDescription("Finding Code");
            findCode.SetType(BoFieldTypes.db_Alpha);
            findCode.SetEditSize(100);
            fields.Add(findCode);

            var description = new UDOTableField();
            description.SetName("Description");
            description.SetDescription("Description");
            description.SetType(BoFieldTypes.db_Alpha);
            description.SetEditSize(250);
            fields.Add(description);

            var miClass = new UDOTableField();
            miClass.SetName("MIClass");
            miClass.SetDescription("MI Class");
            miClass.SetType(BoFieldTypes.db_Alpha);
            miClass.SetEditSize(100);
            fields.Add(miClass);

            var miCategory = new UDOTableField();
            miCategory.SetName("MICategory");
            miCategory.SetDescription("MI Category");
            miCategory.SetType(BoFieldTypes.db_Alpha);
            miCategory.SetEditSize(100);
            fields.Add(miCategory);

            var general = new UDOTableField();
            general.SetName("General");
            general.SetDescription("General");
            general.SetType(BoFieldTypes.db_Alpha);
            general.ValidValuesMD.Add("Y", "Yes");
            general.ValidValuesMD.Add("N", "No");
            general.SetEditSize(1);
            general.DefaultValue = "N";
            fields.Add(general);

            // The follow-up maintenance order of the finding: template, status and priority, as the
            // header's TemplateMainOrder, MainOrderStatus and MainOrderPriority. The screen fills
            // the status and priority columns with the same lists as the header's combos.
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

            var memo = new UDOTableField();
            memo.SetName("Memo");
            memo.SetDescription("Memo");
            memo.SetType(BoFieldTypes.db_Memo);
            fields.Add(memo);

            // Only selected findings ("Y") are offered by the inspection and meter reading screens.
            var select = new UDOTableField();
            select.SetName("Select");
            select.SetDescription("Select");
            select.SetType(BoFieldTypes.db_Alpha);
            select.ValidValuesMD.Add("Y", "Yes");
            select.ValidValuesMD.Add("N", "No");
            select.SetEditSize(1);
            select.DefaultValue = "N";
            fields.Add(select);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
