/*
 * Declares the six-column user-defined lines table DORBEFEN_ITC6, described as item-costing
 * overhead costs. CreateUDOTable wraps the list from GetChildFields in a bott_MasterDataLines
 * UDOTable registered under the same code and name. SetChildTables adds no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
    [TableInstall(2)]
    public class OverheadCostsTable : UDOManager
    {
        public OverheadCostsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Only logging is switched on explicitly, beside the inherited ArchiveTableName. Every
            // other capability flag stays as UDOTable leaves it, unlike DORBEFEN_ITC7, which sets
            // each one.
            return new UDOTable(GetChildFields(), "DORBEFEN_ITC6", "Item Costing: Overhead Costs", BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOCode = "DORBEFEN_ITC6",
                RegisteredUDOName = "DORBEFEN_ITC6",
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES
            };
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var fields = new List<IUDOField>();

            IUDOField childField = new UDOTableField();

            // WhsCode and OverheadTypeCode allow 30 characters. OverheadType and OverheadSubtype
            // are limited to 1 and 2 characters, so longer codes do not fit.
            childField.SetName("WhsCode");
            childField.SetDescription("Warehouse Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(30);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("OverheadTypeCode");
            childField.SetDescription("Overhead Type Code");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(30);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("OverheadTypeName");
            childField.SetDescription("Overhead Type Name");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(100);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("OverheadType");
            childField.SetDescription("Overhead Type");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(1);
            fields.Add(childField);

            childField = new UDOTableField();

            childField.SetName("OverheadSubtype");
            childField.SetDescription("Overhead Subtype");
            childField.SetType(BoFieldTypes.db_Alpha);
            childField.SetEditSize(2);
            fields.Add(childField);

            childField = new UDOTableField();

            // Value is the only numeric column, a float with the st_Price subtype.
            childField.SetName("Value");
            childField.SetDescription("Value");
            childField.SetType(BoFieldTypes.db_Float);
            childField.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(childField);

            return fields;
        }
    }
}
