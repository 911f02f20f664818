/*
 * Defines a master-data lines table that links an order recommendation code to a base line number
 * and a quantity. CreateUDOTable first builds the field list through CreateFieldsForTable. It then
 * wraps that list with the table's name, its registration values and its archive settings.
 * SetChildTables is empty, so no tables sit below this one.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    [global::CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public class ManufacturingOrderWizardOrdersRecommendationsLinksTable : UDOManager
    {
        public ManufacturingOrderWizardOrdersRecommendationsLinksTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The literal "DORBEFEN_MOW22" is used three times here: as the table name, the
            // registered UDO name and the UDO code. Each is a separate literal, so renaming the
            // table means editing all three to keep them equal.
            var table = new UDOTable(fields, "DORBEFEN_MOW22", TableDescription,
                                               global::SAPbobsCOM.BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_MOW22";
            table.RegisteredUDOCode = "DORBEFEN_MOW22";
            table.CanArchive = global::SAPbobsCOM.BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Fields are added in the order they are declared. OrderRcmCode holds up to 50 characters,
        /// BaseLineNum is an 11-digit numeric field, and Qty is a float with the quantity subtype.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> FieldsList = new List<IUDOField>();

            IUDOField OrderRcmCode = new UDOTableField();
            OrderRcmCode.SetName("OrderRcmCode");
            OrderRcmCode.SetDescription("Order Recommendation Code");
            OrderRcmCode.SetEditSize(50);
            OrderRcmCode.SetType(BoFieldTypes.db_Alpha);
            FieldsList.Add(OrderRcmCode);

            IUDOField BaseLineNum = new UDOTableField();
            BaseLineNum.SetName("BaseLineNum");
            BaseLineNum.SetDescription("Base LineNum");
            BaseLineNum.SetType(global::SAPbobsCOM.BoFieldTypes.db_Numeric);
            BaseLineNum.SetEditSize(11);
            FieldsList.Add(BaseLineNum);

            IUDOField Qty = new UDOTableField();
            Qty.SetName("Qty");
            Qty.SetDescription("Qty");
            Qty.SetType(global::SAPbobsCOM.BoFieldTypes.db_Float);
            Qty.SetSubType(BoFldSubTypes.st_Quantity);
            Qty.SetEditSize(11);
            FieldsList.Add(Qty);

            return FieldsList;
        }
    }
}
