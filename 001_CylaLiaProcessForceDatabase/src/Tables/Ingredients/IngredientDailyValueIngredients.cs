/*
 * Defines the line table of the ingredient daily value object, where each row gives one ingredient
 * with its daily value amount, unit and remarks. CreateUDOTable builds a master-data-lines table
 * from GetChildFields and enables logging. It uses the fixed description "IDV: Ingredients"
 * instead of the inherited TableDescription that the other line tables pass. The parent daily
 * value table names this class among its children.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    [TableInstall]
    public partial class IngredientDailyValueIngredients : UDOManager
    {
        public IngredientDailyValueIngredients(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable UDOTable = new UDOTable(GetChildFields(), TableName, "IDV: Ingredients", BoUTBTableType.bott_MasterDataLines);
            UDOTable.RegisteredUDOCode = UdoCode;
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.ArchiveTableName = ArchiveTableName;
            UDOTable.CanLog = BoYesNoEnum.tYES;
            return UDOTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            field.SetName("IdgCode");
            field.SetDescription("Ingredient code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            // Ten characters, the same width as the Code field of the ingredient master data
            // header that this column refers to.
            field.SetEditSize(10);
            fieldsCol.Add(field);

            IUDOField DVfield = new UDOTableField();
            DVfield.SetName("DailyValue");
            DVfield.SetDescription("Daily Value");
            // A float with the quantity subtype, so the amount is stored as a decimal using the
            // system's quantity precision.
            DVfield.SetType(BoFieldTypes.db_Float);
            DVfield.SetSubType(BoFldSubTypes.st_Quantity);
            fieldsCol.Add(DVfield);

            IUDOField UomToEnterBatOpField = new UDOTableField();
            UomToEnterBatOpField.SetName("Uom");
            UomToEnterBatOpField.SetDescription("Unit of Measure");
            UomToEnterBatOpField.SetType(BoFieldTypes.db_Alpha);
            UomToEnterBatOpField.SetSubType(BoFldSubTypes.st_None);
            // The unit is kept as free text of up to 20 characters, the same width as the UoM
            // header field of ingredient master data.
            UomToEnterBatOpField.SetEditSize(20);
            fieldsCol.Add(UomToEnterBatOpField);

            IUDOField RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("Remarks");
            RemarksField.SetType(BoFieldTypes.db_Memo);
            fieldsCol.Add(RemarksField);

            return fieldsCol;
        }
    }
}
