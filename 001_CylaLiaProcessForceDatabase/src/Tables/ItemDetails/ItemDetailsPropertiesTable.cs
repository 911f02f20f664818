/*
 * Defines the item-properties line table and its six columns, and the class is marked with
 * TableInstall. CreateUDOTable takes the columns from DefineChildFields and registers them under
 * the class's TableName, TableDescription and ObjectCode as a master-data-lines table. Both
 * logging and archiving are enabled. SetChildTables adds no children.
 */
namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    using System.Collections.Generic;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;

    [TableInstall]
    public partial class ItemDetailsPropertiesTable : UDOManager
    {
        public ItemDetailsPropertiesTable(Core.Connection.IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The column list is built inline. TableName is used as both the table name and the
            // registered UDO name, and CanLog is set together with CanArchive.
            IUDOTable table = new UDOTable(this.DefineChildFields(), this.TableName, this.TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = this.TableName,
                RegisteredUDOCode = this.ObjectCode,
                ArchiveTableName = this.ArchiveTableName,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tYES
            };

            return table;
        }

        private List<IUDOField> DefineChildFields()
        {
            var fields = new List<IUDOField>();

            // The property code is alphanumeric and limited to 20 characters.
            IUDOField PrpCode = new UDOTableField();
            PrpCode.SetName("PrpCode");
            PrpCode.SetDescription("Property Code");
            PrpCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            PrpCode.SetEditSize(20);
            fields.Add(PrpCode);

            // Expression is a three-character alphanumeric column. It is declared as UDOTableField
            // rather than IUDOField, but it goes into the same list.
            var ExpressionField = new UDOTableField();
            ExpressionField.SetName("Expression");
            ExpressionField.SetDescription("Expression");
            ExpressionField.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            ExpressionField.SetEditSize(3);
            fields.Add(ExpressionField);

            // Both range bounds are float columns with the quantity subtype, so no edit size is
            // set on them. Nothing here checks that From is not greater than To.
            IUDOField RangeValueFrom = new UDOTableField();
            RangeValueFrom.SetName("RangeValueFrom");
            RangeValueFrom.SetDescription("Range Value From");
            RangeValueFrom.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            RangeValueFrom.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(RangeValueFrom);

            IUDOField RangeValueTo = new UDOTableField();
            RangeValueTo.SetName("RangeValueTo");
            RangeValueTo.SetDescription("Range Value To");
            RangeValueTo.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            RangeValueTo.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(RangeValueTo);

            // WordCode allows 100 characters, five times the width of PrpCode.
            IUDOField WordCode = new UDOTableField();
            WordCode.SetName("WordCode");
            WordCode.SetDescription("Word Code");
            WordCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            WordCode.SetEditSize(100);
            fields.Add(WordCode);

            // Remarks is a memo column and gets no edit size.
            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(Remarks);

            return fields;
        }

        protected override void SetChildTables()
        {
        }
    }
}
