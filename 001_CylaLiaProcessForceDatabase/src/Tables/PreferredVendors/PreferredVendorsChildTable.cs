/*
 * Builds the line-table definition for preferred-vendor master data. It declares six user fields
 * per row and one unique four-column key, and it registers under the fixed code DORBEFEN_PVR1
 * instead of the base-class TableName. The base class invokes the CreateUDOTable override, which
 * gathers GetFields and GetIndexes. Every column named in the index must therefore be one of the
 * fields declared in GetFields.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PreferredVendors
{
    [TableInstall]
    public class PreferredVendorsChildTable : UDOManager
    {
        public PreferredVendorsChildTable() : base()
        {
        }

        public PreferredVendorsChildTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The literal DORBEFEN_PVR1 is used as the table name here, as the UDO code and name
            // below, and again in GetIndexes, so renaming the table means changing every
            // occurrence.
            var udoTable = new UDOTable(GetFields(), "DORBEFEN_PVR1", TableDescription, BoUTBTableType.bott_MasterDataLines, GetIndexes());
            udoTable.RegisteredUDOCode = "DORBEFEN_PVR1";
            udoTable.RegisteredUDOName = "DORBEFEN_PVR1";
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            return udoTable;
        }

        private List<IUDOField> GetFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            UDOTableField field = new UDOTableField();
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("VendorCode");
            field.SetDescription("Vendor Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(15);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("IsDefault");
            field.SetDescription("Is Default?");
            field.SetType(BoFieldTypes.db_Alpha);
            // An edit size of 1 holds a single-character flag, and nothing at this level restricts
            // which character is stored.
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Percentage");
            field.SetDescription("Percentage");
            field.SetType(BoFieldTypes.db_Float);
            // The float field gets the percentage subtype, but no range such as 0 to 100 is
            // enforced here.
            field.SetSubType(BoFldSubTypes.st_Percentage);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StartDate");
            field.SetDescription("Start Date");
            field.SetType(BoFieldTypes.db_Date);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("EndDate");
            field.SetDescription("End Date");
            field.SetType(BoFieldTypes.db_Date);
            fields.Add(field);

            return fields;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            // The key is unique over item, vendor and both dates. The same item and vendor may
            // appear on several rows if the start or end date differs, but a second row repeating
            // all four values is rejected as a duplicate key. Columns are named as in GetFields,
            // without the U_ prefix.
            var index = new UDOTableKey("Index", "DORBEFEN_PVR1", new[]
            {
                "ItemCode",
                "VendorCode",
                "StartDate",
                "EndDate"
            });
            index.Unique = BoYesNoEnum.tYES;
            indexes.Add(index);
            return indexes;
        }

        protected override void SetChildTables()
        {
        }
    }
}
