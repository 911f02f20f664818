using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    /// <summary>
    /// A line table of the scenario object, stored as DORBEFEN_SCE4. It has one row per forecast the
    /// run may use.
    /// </summary>
    [TableInstall()]
    public class MRPForecasts : UDOManager
    {
        public MRPForecasts(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> table = CreateFieldsForTable();
            // The table, UDO name and code use the same literal, and the archive table is
            // DORBEFEN_ASCE4.
            IUDOTable uDOTable = new UDOTable(table, "DORBEFEN_SCE4", TableDescription, BoUTBTableType.bott_MasterDataLines);
            uDOTable.RegisteredUDOName = "DORBEFEN_SCE4";
            uDOTable.RegisteredUDOCode = "DORBEFEN_SCE4";
            uDOTable.CanArchive = BoYesNoEnum.tYES;
            uDOTable.ArchiveTableName = "DORBEFEN_ASCE4";
            return uDOTable;
        }
        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var retVal = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("ForecastCode");
            field.SetDescription("Forecast Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            retVal.Add(field);

            IUDOField field2 = new UDOTableField();
            // Selected defaults to "N". A listed forecast is used only after it has been marked as
            // selected.
            field2.SetName("Selected");
            field2.SetDescription("Selected");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(1);
            field2.DefaultValue = "N";
            retVal.Add(field2);

            return retVal;
        }
    }
}
