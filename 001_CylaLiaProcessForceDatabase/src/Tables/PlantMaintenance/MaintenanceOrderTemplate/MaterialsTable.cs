/*
 * Defines the schema of a lines-type user table for material rows. Each row records an item with
 * its revision, a linked MI code and name, serial or equipment references, a quantity with unit of
 * measure, a warehouse, an issue type, hours and a Safety flag. CreateUDOTable assembles the table
 * from the list that CreateFieldsForTable returns and from an empty key list. It then sets the
 * same capability flags as its sibling tables: logging and delete on, everything else off.
 * SetChildTables is empty, so this table registers no children of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class MaterialsTable : UDOManager
    {
        public MaterialsTable(IUIDIConnection connection)
            :base(connection)
        {

        }

        /// <summary>
        /// Builds the table definition that the base UDOManager works with. The order matters: the
        /// fields and keys must exist first, because both go into the UDOTable constructor along
        /// with the inherited TableName and TableDescription.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();

            // The master-data-lines type makes this a table of child rows for a master-data
            // object, not a standalone document table.
            IUDOTable res = new UDOTable(fields, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            res.RegisteredUDOName = this.TableName;
            res.RegisteredUDOCode = this.ObjectCode;
            // Change logging and row deletion are enabled. Find, archive, cancel, close, year
            // transfer and the generated default form are all disabled.
            res.CanLog = BoYesNoEnum.tYES;
            res.CanFind = BoYesNoEnum.tNO;
            res.CanArchive = BoYesNoEnum.tNO;
            res.CanCancel = BoYesNoEnum.tNO;
            res.CanDelete = BoYesNoEnum.tYES;
            res.CanClose = BoYesNoEnum.tNO;
            res.CanCreateDefaultForm = BoYesNoEnum.tNO;
            res.CanYearTransfer = BoYesNoEnum.tNO;
            res.ArchiveTableName = "DORBEFEN_AMOT3";

            return res;
        }

        /// <summary>
        /// Left empty because no child tables are declared beneath this lines table.
        /// </summary>
        protected override void SetChildTables()
        {

        }
        /// <summary>
        /// Builds the fourteen field definitions in a fixed order and returns them; the list order
        /// is the order the fields are passed on. Alpha fields get an explicit edit size that caps
        /// their length, for example 50 characters for ItemCode and 200 for ItemName.
        /// </summary>
        List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fld_collection = new List<IUDOField>();

            UDOTableField field;
               
            // A single UDOTableField variable is reused. A new instance is assigned before each
            // field, so no setting carries over from the previous entry.
            field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("ItemName");
            field.SetDescription("Item Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(200);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("RevisionCode");
            field.SetDescription("Revision Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MICode");
            field.SetDescription("MI Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MIName");
            field.SetDescription("MI Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(200);
            fld_collection.Add(field);
            
            // SerialNo is capped at 32 characters, while EquipmentCard, described as "Equipment
            // Card/Serial No.", allows 100.
            field = new UDOTableField();
            field.SetName("SerialNo");
            field.SetDescription("Serial No.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(32);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("EquipmentCard");
            field.SetDescription("Equipment Card/Serial No.");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("Quantity");
            field.SetDescription("Quantity");
            field.SetType(BoFieldTypes.db_Float);
            // The quantity subtype marks this float as a quantity value rather than a plain
            // number.
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("UoM");
            field.SetDescription("Unit of Measure");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("WhsCode");
            field.SetDescription("Warehouse Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("IssueType");
            field.SetDescription("Issue Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(15);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("Hours");
            field.SetDescription("Hours");
            field.SetType(BoFieldTypes.db_Float);
            // Hours and TotalHours are both floats with the measurement subtype and are stored as
            // independent columns; this schema holds no rule that derives one from the other.
            field.SetSubType(BoFldSubTypes.st_Measurement);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("TotalHours");
            field.SetDescription("TotalHours");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Measurement);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            // Safety accepts only the valid values Y and N and defaults to N. Its edit size of 1
            // fits those single-character codes exactly.
            field.SetName("Safety");
            field.SetDescription("Safety");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fld_collection.Add(field);
            return fld_collection;
        }

        /// <summary>
        /// Returns a new empty list, so no user-defined keys or unique indexes are created.
        /// </summary>
        List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
