/*
 * Describes the pack-sizes lines table of item details. CreateUDOTable wraps the five columns from
 * GetChildFields in a bott_MasterDataLines UDOTable. It registers the table under UdoCode and
 * TableName, with logging on and an archive table name set. SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetialsPackSizesTable : UDOManager
    {
        public ItemDetialsPackSizesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The description is given as a literal string. The overload without find columns or
            // keys gives these lines no Find list and no index.
            IUDOTable table = new UDOTable(this.GetChildFields(), this.TableName, "Item Details: Pack Sizes",
                SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOCode = this.UdoCode;
            table.RegisteredUDOName = this.TableName;
            table.ArchiveTableName = this.ArchiveTableName;
            table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Pairs each quantity with its unit: Size with UoM and AltSize with AltUoM. ServSize has
        /// no unit column of its own.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fieldList = new List<IUDOField>();

            // Float columns get the st_Quantity subtype and no edit size. The alpha unit columns
            // set st_None explicitly and a width of 20.
            IUDOField field1 = new UDOTableField();
            field1.SetName("Size");
            field1.SetDescription("Pack Size");
            field1.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            field1.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fieldList.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("UoM");
            field2.SetDescription("Unit of Measure");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field2.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            field2.SetEditSize(20);
            fieldList.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("AltSize");
            field3.SetDescription("Alternative size");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            field3.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fieldList.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("AltUoM");
            field4.SetDescription("Alternative Unit");
            field4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field4.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            field4.SetEditSize(20);
            fieldList.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("ServSize");
            field5.SetDescription("Serving size");
            field5.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            field5.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fieldList.Add(field5);

            return fieldList;
        }
    }
}
