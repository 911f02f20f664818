/*
 * Defines a table of the master-data-lines type whose rows hold item and MI codes with their
 * names, a serial number, a description, hour, quantity and total-hour figures, and an MO
 * reference. CreateUDOTable builds the definition from the field list and an empty key list and
 * registers it under this table's object code. Find is switched off and the archive table name is
 * fixed. The class registers no child tables of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall(2)]
    public partial class ToolsTable : UDOManager
    {
        public ToolsTable(IUIDIConnection connection) : base(connection)
        { }

        #region Methods

        /// <summary>
        /// This UDOTable overload takes no find columns, and bott_MasterDataLines makes the table a
        /// lines table rather than a standalone master-data header.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();

            IUDOTable _table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            // The registered name and code come from the inherited TableName and ObjectCode
            // members.
            _table.RegisteredUDOName = TableName;
            _table.RegisteredUDOCode = ObjectCode;

            _table.CanLog = BoYesNoEnum.tYES;
            // Find is off for these lines, while logging and delete stay on and the other
            // operations are disabled.
            _table.CanFind = BoYesNoEnum.tNO;
            _table.CanArchive = BoYesNoEnum.tNO;
            _table.CanCancel = BoYesNoEnum.tNO;
            _table.CanDelete = BoYesNoEnum.tYES;
            _table.CanClose = BoYesNoEnum.tNO;
            _table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            _table.CanYearTransfer = BoYesNoEnum.tNO;
            // The archive table name is a fixed literal here and not the inherited
            // ArchiveTableName value.
            _table.ArchiveTableName = "DORBEFEN_APMS10";

            return _table;
        }

        /// <summary>
        /// A lines table has no children of its own, so nothing is registered.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Names are given without the "U_" prefix that the region labels show. Text fields get
        /// explicit edit sizes, and float fields get a subtype instead.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            #region U_ItemCode - ItemCode

            {
                UDOTableField field = new UDOTableField();
                field.SetName("ItemCode");
                field.SetDescription("Item Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(50);
                fields.Add(field);
            }

            #endregion U_ItemCode - ItemCode

            #region U_ItemName - ItemName

            {
                UDOTableField field = new UDOTableField();
                field.SetName("ItemName");
                field.SetDescription("Item Name");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(200);
                fields.Add(field);
            }

            #endregion U_ItemName - ItemName

            #region U_MICode - MICode

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MICode");
                field.SetDescription("MI Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);
                fields.Add(field);
            }

            #endregion U_MICode - MICode

            #region U_MIName - MIName

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MIName");
                field.SetDescription("MI Name");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(200);
                fields.Add(field);
            }

            #endregion U_MIName - MIName

            #region U_SerialNo -SerialNo

            {
                UDOTableField field = new UDOTableField();
                field.SetName("SerialNo");
                field.SetDescription("Serial No.");
                field.SetType(BoFieldTypes.db_Alpha);
                // The serial number is limited to 32 characters.
                field.SetEditSize(32);
                fields.Add(field);
            }

            #endregion U_SerialNo - SerialNo

            #region U_Description - Description

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Description");
                field.SetDescription("Description");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(200);
                fields.Add(field);
            }

            #endregion U_Description - Description

            #region U_Hours - Hours

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Hours");
                field.SetDescription("Hours");
                // A float with the measurement subtype; no edit size is set for float fields.
                field.SetType(BoFieldTypes.db_Float);
                field.SetSubType(BoFldSubTypes.st_Measurement);
                fields.Add(field);
            }

            #endregion U_Hours - Hours

            #region U_Quantity - Quantity

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Quantity");
                field.SetDescription("Quantity");
                field.SetType(BoFieldTypes.db_Float);
                // The quantity subtype makes the value follow the quantity formatting and
                // precision.
                field.SetSubType(BoFldSubTypes.st_Quantity);
                fields.Add(field);
            }

            #endregion U_Quantity - Quantity

            #region U_TotalHours - TotalHours

            {
                UDOTableField field = new UDOTableField();
                field.SetName("TotalHours");
                field.SetDescription("TotalHours");
                // TotalHours is stored as its own column, and nothing in this table derives it
                // from Hours or Quantity.
                field.SetType(BoFieldTypes.db_Float);
                field.SetSubType(BoFldSubTypes.st_Measurement);
                fields.Add(field);
            }

            #endregion U_TotalHours - TotalHours

            #region U_MO - MO

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MO");
                field.SetDescription("MO");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);
                fields.Add(field);
            }

            #endregion U_MO - MO

            return fields;
        }

        /// <summary>
        /// Returns an empty list, so the lines table declares no keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }

        #endregion Methods
    }
}
