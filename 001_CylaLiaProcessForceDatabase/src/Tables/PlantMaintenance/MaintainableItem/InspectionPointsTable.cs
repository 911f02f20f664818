/*
 * Describes the user-defined lines table that holds inspection point rows and hands that
 * description to the setup framework. CreateUDOTable gathers the fields from CreateFieldsForTable
 * and the empty key list from CreateKeysCollection, builds a master-data-lines UDOTable named by
 * TableName and TableDescription, and then sets the registration flags and the log archive name.
 * All thirteen fields are text. Most come as code and description pairs sized 100 and 250, and one
 * is a Y/N choice that defaults to N. The setup steps match the effective meters table; only the
 * fields and the archive name differ.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(2)]
    public partial class InspectionPointsTable : UDOManager
    {
        /// <summary>
        /// The constructor only passes the connection to UDOManager and does no other work.
        /// </summary>
        public InspectionPointsTable(CylaLia.Core.Connection.IUIDIConnection connection)
            : base(connection) { }

        /// <summary>
        /// The field and key lists have to exist before the UDOTable is constructed, because both
        /// are constructor arguments. The flags are then set on the finished object.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var _TableFields = CreateFieldsForTable();

            // bott_MasterDataLines makes these rows lines of a master data object rather than a
            // stand-alone table.
            IUDOTable udoTable = new UDOTable(_TableFields, TableName, TableDescription,
                    BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            // Both the UDO name and the table name are TableName, and ObjectCode is the registered
            // code.
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Only logging and delete are enabled. Find, archive, cancel, close, default form and
            // year transfer are all switched off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Log history goes to DORBEFEN_AMIT4, kept distinct from the DORBEFEN_AMIT1 archive of the
            // meters table.
            udoTable.ArchiveTableName = "DORBEFEN_AMIT4";

            return udoTable;
        }

        /// <summary>
        /// The body is empty, so no child tables are attached to this table.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Fields are appended in declaration order, and every one is db_Alpha. Code-like fields
        /// get 100 characters and description fields get 250, except TechnologicalSetUp.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var _TableFields = new List<IUDOField>();

            //PointId
            UDOTableField PointId = new UDOTableField();
            // PointId and PointDescription form the first code and description pair. PointType,
            // ClassCode and MESIPCode repeat the same 100/250 sizing with their descriptions.
            PointId.SetName("PointId");
            PointId.SetDescription("Point Id");
            PointId.SetType(BoFieldTypes.db_Alpha);
            PointId.SetEditSize(100);
            _TableFields.Add(PointId);

            //PointDescription
            UDOTableField PointDescription = new UDOTableField();
            PointDescription.SetName("PointDescription");
            PointDescription.SetDescription("Point Description");
            PointDescription.SetType(BoFieldTypes.db_Alpha);
            PointDescription.SetEditSize(250);
            _TableFields.Add(PointDescription);

            //PointType
            UDOTableField PointType = new UDOTableField();
            PointType.SetName("PointType");
            PointType.SetDescription("Point Type");
            PointType.SetType(BoFieldTypes.db_Alpha);
            PointType.SetEditSize(100);
            _TableFields.Add(PointType);

            //PointTypeDescription
            UDOTableField PointTypeDescription = new UDOTableField();
            PointTypeDescription.SetName("PointTypeDescription");
            PointTypeDescription.SetDescription("Point Type Description");
            PointTypeDescription.SetType(BoFieldTypes.db_Alpha);
            PointTypeDescription.SetEditSize(250);
            _TableFields.Add(PointTypeDescription);

            //ClassCode
            UDOTableField ClassCode = new UDOTableField();
            ClassCode.SetName("ClassCode");
            ClassCode.SetDescription("Class Code");
            ClassCode.SetType(BoFieldTypes.db_Alpha);
            ClassCode.SetEditSize(100);
            _TableFields.Add(ClassCode);

            //ClassDescription
            UDOTableField ClassDescription = new UDOTableField();
            ClassDescription.SetName("ClassDescription");
            ClassDescription.SetDescription("Class Description");
            ClassDescription.SetType(BoFieldTypes.db_Alpha);
            ClassDescription.SetEditSize(250);
            _TableFields.Add(ClassDescription);

            //MESIPCode
            UDOTableField MESIPCode = new UDOTableField();
            MESIPCode.SetName("MESIPCode");
            MESIPCode.SetDescription("MES IP Code");
            MESIPCode.SetType(BoFieldTypes.db_Alpha);
            MESIPCode.SetEditSize(100);
            _TableFields.Add(MESIPCode);

            //MESIPDescription
            UDOTableField MESIPDescription = new UDOTableField();
            MESIPDescription.SetName("MESIPDescription");
            MESIPDescription.SetDescription("MES IP Description");
            MESIPDescription.SetType(BoFieldTypes.db_Alpha);
            MESIPDescription.SetEditSize(250);
            _TableFields.Add(MESIPDescription);

            //MESIPCategory
            UDOTableField MESIPCategory = new UDOTableField();
            // MESIPCategory has no paired description field and is a plain 100-character text
            // field, like the three linked fields below.
            MESIPCategory.SetName("MESIPCategory");
            MESIPCategory.SetDescription("MES IP Category");
            MESIPCategory.SetType(BoFieldTypes.db_Alpha);
            MESIPCategory.SetEditSize(100);
            _TableFields.Add(MESIPCategory);

            //TechnologicalSetUp
            UDOTableField TechnologicalSetUp = new UDOTableField();
            TechnologicalSetUp.SetName("TechnologicalSetUp");
            TechnologicalSetUp.SetDescription("Technological Set-up");
            TechnologicalSetUp.SetType(BoFieldTypes.db_Alpha);
            // Y and N are the only allowed values, and the edit size of 1 fits exactly one of
            // them. A row saved without a value is stored as N.
            TechnologicalSetUp.ValidValuesMD.Add("Y", "Yes");
            TechnologicalSetUp.ValidValuesMD.Add("N", "No");
            TechnologicalSetUp.SetEditSize(1);
            TechnologicalSetUp.DefaultValue = "N";
            _TableFields.Add(TechnologicalSetUp);

            //LinkedMICode
            UDOTableField LinkedMICode = new UDOTableField();
            // The linked code fields are plain text with no valid-value list, so the table
            // definition does not check them against any other record.
            LinkedMICode.SetName("LinkedMICode");
            LinkedMICode.SetDescription("Linked MI Code");
            LinkedMICode.SetType(BoFieldTypes.db_Alpha);
            LinkedMICode.SetEditSize(100);
            _TableFields.Add(LinkedMICode);

            //LinkedMIClassCode
            UDOTableField LinkedMIClassCode = new UDOTableField();
            LinkedMIClassCode.SetName("LinkedMIClassCode");
            LinkedMIClassCode.SetDescription("Linked MI Class Code");
            LinkedMIClassCode.SetType(BoFieldTypes.db_Alpha);
            LinkedMIClassCode.SetEditSize(100);
            _TableFields.Add(LinkedMIClassCode);

            //LinkedMICategory
            UDOTableField LinkedMICategory = new UDOTableField();
            LinkedMICategory.SetName("LinkedMICategory");
            LinkedMICategory.SetDescription("Linked MI Category");
            LinkedMICategory.SetType(BoFieldTypes.db_Alpha);
            LinkedMICategory.SetEditSize(100);
            _TableFields.Add(LinkedMICategory);

            return _TableFields;
        }

        /// <summary>
        /// Returns an empty list, so this table is created without any user-defined keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keysCollection = new List<IUDOTableKey>();

            return keysCollection;
        }
    }
}
