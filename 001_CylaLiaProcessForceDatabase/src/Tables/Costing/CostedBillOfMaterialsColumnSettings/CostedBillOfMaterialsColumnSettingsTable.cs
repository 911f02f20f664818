/*
 * Defines a plain user table that is not bound to a business object, with three columns: a
 * 30-character ColumnId, a numeric ColumnWidth and a one-character IsColumnVisible flag.
 * CreateUDOTable takes the table name and description from the UDOManager base and passes
 * bott_NoObject, so no UDO registration code or capability flags are set. SetChildTables adds
 * nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.CostedBillOfMaterialsColumnSettings
{
    [TableInstall]
    public partial class CostedBillOfMaterialsColumnSettingsTable : UDOManager
    {
        public CostedBillOfMaterialsColumnSettingsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            return new UDOTable(this.GetHeaderTableFields(),
                                this.TableName,
                                this.TableDescription,
                                BoUTBTableType.bott_NoObject);
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderTableFields()
        {
            var udt = new List<IUDOField>();

            var columnId = new UDOTableField();
            columnId.SetName("ColumnId");
            columnId.SetDescription("Column ID");
            columnId.SetType(BoFieldTypes.db_Alpha);
            columnId.SetEditSize(30);
            udt.Add(columnId);

            // ColumnWidth is numeric, so unlike the other two columns it has no edit size.
            var columnWidth = new UDOTableField();
            columnWidth.SetName("ColumnWidth");
            columnWidth.SetDescription("Column Width");
            columnWidth.SetType(BoFieldTypes.db_Numeric);
            udt.Add(columnWidth);

            // IsColumnVisible is one character of text rather than a boolean type, so any reader
            // has to compare it against the stored character.
            var isVisible = new UDOTableField();
            isVisible.SetName("IsColumnVisible");
            isVisible.SetDescription("Is Column Visible?");
            isVisible.SetType(BoFieldTypes.db_Alpha);
            isVisible.SetEditSize(1);
            udt.Add(isVisible);

            return udt;
        }
    }
}
