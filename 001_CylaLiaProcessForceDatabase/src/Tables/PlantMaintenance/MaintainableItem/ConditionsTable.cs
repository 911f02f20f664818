/*
 * Defines a master-data lines table of conditions, where each row pairs a point type, an aspect
 * and a condition with their descriptions and adds a condition class. CreateUDOTable builds the
 * table from CreateFieldsForTable and an empty key list and applies the same service flags as the
 * sibling lines tables: logging and delete are on, and everything else is off. SetChildTables
 * leaves the object without child tables.
 */
using CylaLia.Core.Connection;

using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(2)]
    public partial class ConditionsTable : UDOManager
    {
        #region Constructors

        public ConditionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        #endregion Constructors

        #region Overrides

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // The fields are gathered before the UDOTable is constructed, because the constructor
            // receives them together with the table name, description, lines type and keys.
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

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

            // The archive table name is stored on the definition while CanArchive stays off.
            table.ArchiveTableName = "DORBEFEN_AMIT7";

            return table;
        }

        /// <summary>
        /// Empty, so no child tables are attached to this object.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        #endregion Overrides

        #region Private methods

        /// <summary>
        /// Adds seven alphanumeric columns in a fixed order: code followed by description for point
        /// type, aspect and condition, and then the condition class.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsCollection = new List<IUDOField>();

            // Each code column holds up to 100 characters and each description column up to 250;
            // for example, the point type code allows 100 characters and the point type
            // description 250.
            var pointType = new UDOTableField();
            pointType.SetName("PointType");
            pointType.SetDescription("Point Type");
            pointType.SetType(BoFieldTypes.db_Alpha);
            pointType.SetEditSize(100);
            fieldsCollection.Add(pointType);

            // The column's identity comes from SetName, which here is PointTypeDescription.
            var aspectDescr = new UDOTableField();
            aspectDescr.SetName("PointTypeDescription");
            aspectDescr.SetDescription("Point Type Description");
            aspectDescr.SetType(BoFieldTypes.db_Alpha);
            aspectDescr.SetEditSize(250);
            fieldsCollection.Add(aspectDescr);

            var aspect = new UDOTableField();
            aspect.SetName("Aspect");
            aspect.SetDescription("Aspect");
            aspect.SetType(BoFieldTypes.db_Alpha);
            aspect.SetEditSize(100);
            fieldsCollection.Add(aspect);

            var aspectDescription = new UDOTableField();
            aspectDescription.SetName("AspectDescription");
            aspectDescription.SetDescription("Aspect Description");
            aspectDescription.SetType(BoFieldTypes.db_Alpha);
            aspectDescription.SetEditSize(250);
            fieldsCollection.Add(aspectDescription);

            var condition = new UDOTableField();
            condition.SetName("Condition");
            condition.SetDescription("Condition");
            condition.SetType(BoFieldTypes.db_Alpha);
            condition.SetEditSize(100);
            fieldsCollection.Add(condition);

            var conditionDescription = new UDOTableField();
            conditionDescription.SetName("ConditionDescription");
            conditionDescription.SetDescription("Condition Description");
            conditionDescription.SetType(BoFieldTypes.db_Alpha);
            conditionDescription.SetEditSize(250);
            fieldsCollection.Add(conditionDescription);

            // The condition class is stored as a 100-character code, and no description column
            // comes with it.
            var conditionClass = new UDOTableField();
            conditionClass.SetName("ConditionClass");
            conditionClass.SetDescription("Condition Class");
            conditionClass.SetType(BoFieldTypes.db_Alpha);
            conditionClass.SetEditSize(100);
            fieldsCollection.Add(conditionClass);

            return fieldsCollection;
        }

        /// <summary>
        /// No user-defined keys are declared, so an empty list is returned.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

        #endregion Private methods
    }
}
