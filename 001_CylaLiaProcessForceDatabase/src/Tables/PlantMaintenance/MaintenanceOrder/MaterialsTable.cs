/*
 * Defines the columns and settings of a document-lines user table for maintenance order material
 * lines, and hands them to the UDOManager base class through its overrides. CreateUDOTable asks
 * CreateFieldsForTable for sixteen column definitions in a fixed order and wraps them, with an
 * empty key list, into a UDOTable. It then sets the registration name, the object code and the
 * capability flags on that table. SetChildTables adds nothing, so no child tables hang off this
 * one. TableName, TableDescription and ObjectCode are not declared in this file, so they must come
 * from the base class or another part of this partial class.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class MaterialsTable : UDOManager
    {
        /// <summary>
        /// The connection is only forwarded to UDOManager; this class declares no fields of its
        /// own.
        /// </summary>
        public MaterialsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// The order of steps matters: the field and key lists must exist before the UDOTable
        /// constructor, which takes them as arguments, and the flags are then set on the finished
        /// object before it is returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> lstFields;
            IUDOTable UDOTable;

            lstFields = CreateFieldsForTable();
            // bott_DocumentLines makes this a table of document line rows rather than a header or
            // master table; the key list passed in is always empty.
            UDOTable = new UDOTable(lstFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, CreateKeysCollection());
            // The registered name and the table name both use TableName, so the UDO registration
            // and the table share one identifier.
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.RegisteredUDOCode = ObjectCode;
            // Of the capability flags, only logging and deletion are switched on; find, archive,
            // cancel, close, default form and year transfer are all off.
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tNO;
            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            UDOTable.ArchiveTableName = "DORBEFEN_AMTR3";

            return UDOTable;
        }

        /// <summary>
        /// The override has no body, so no child tables are attached to this table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds a new list on each call, and the order of the Add calls is the column order
        /// handed to UDOTable: ItemCode first, Locked last, sixteen fields in all.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> lstFields = new List<IUDOField>();

            {//ItemCode
                // Each field sits in its own brace block, so the local name field can be declared
                // again in the next block without a name clash.
                UDOTableField field = new UDOTableField();
                field.SetName("ItemCode");
                field.SetDescription("Item Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(50);

                lstFields.Add(field);
            }

            {//ItemName
                UDOTableField field = new UDOTableField();
                field.SetName("ItemName");
                field.SetDescription("Item Name");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(200);

                lstFields.Add(field);
            }

            {//RevisionCode
                UDOTableField field = new UDOTableField();
                field.SetName("RevisionCode");
                field.SetDescription("Revision Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(50);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MICode");
                field.SetDescription("MI Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("MIName");
                field.SetDescription("MI Name");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(200);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("SerialNo");
                field.SetDescription("Serial No.");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(32);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("EquipmentCard");
                field.SetDescription("Equipment Card/Serial No.");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Quantity");
                field.SetDescription("Quantity");
                // Float columns set no edit size here; their st_Quantity or st_Measurement subtype
                // is set instead. Only the alpha columns get an explicit width from SetEditSize.
                field.SetType(BoFieldTypes.db_Float);
                field.SetSubType(BoFldSubTypes.st_Quantity);

                lstFields.Add(field);
            }

            {
                // Declared through the IUDOField interface rather than UDOTableField. The same
                // setters are called, but the edit size is set before the type.
                IUDOField field = new UDOTableField();
                field.SetName("ActualQty");
                field.SetDescription("Actual Quantity");
                field.SetEditSize(10);
                field.SetType(BoFieldTypes.db_Float);
                field.SetSubType(BoFldSubTypes.st_Quantity);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("UoM");
                field.SetDescription("Unit of Measure");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(50);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("WhsCode");
                field.SetDescription("Warehouse Code");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(20);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("IssueType");
                field.SetDescription("Issue Type");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(15);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Hours");
                field.SetDescription("Hours");
                field.SetType(BoFieldTypes.db_Float);
                field.SetSubType(BoFldSubTypes.st_Measurement);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("TotalHours");
                field.SetDescription("TotalHours");
                field.SetType(BoFieldTypes.db_Float);
                field.SetSubType(BoFldSubTypes.st_Measurement);

                lstFields.Add(field);
            }

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Safety");
                field.SetDescription("Safety");
                field.SetType(BoFieldTypes.db_Alpha);
                // In each ValidValuesMD entry the first argument is the stored code and the second
                // is its description. The edit size of 1 fits these one-letter codes, and the
                // default N is one of them.
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                lstFields.Add(field);
            }

            {
                // Unlike Safety, no valid values are registered here. The one-character size and
                // the default N are the only limits set on this column.
                IUDOField field = new UDOTableField();
                field.SetName("Locked");
                field.SetDescription("Locked");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(1);
                field.DefaultValue = "N";

                lstFields.Add(field);
            }


            return lstFields;
        }

        /// <summary>
        /// Always returns an empty list, so the table is created with no user-defined keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

    }
}
