// The maintainable item screen's effective meters: a row connected to a physical meter keeps its entry type
// open until the item has readings of that physical meter and meter type (MaintainableItemUITools).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Two meter rows of MI1 against readings of one meter type decide which row's entry type cell
    /// is locked.
    /// </summary>
    public class MaintainableItemMeterEntryTypeLockTests
    {
        [Fact]
        public void APhysicalMeterRowWithReadingsHasItsEntryTypeLocked()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_milock", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MeterReading");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('MI1', 'MI1')");
            // Row 1 has meter type RUNH on physical meter PH1. Row 2 has KM on PH2.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\", \"U_PhysicalMICode\") VALUES ('MI1', 1, 'RUNH', 'PH1'), ('MI1', 2, 'KM', 'PH2')");
            // Both readings are of meter type RUNH. PH1's reading matches row 1, but PH2's does
            // not match row 2's KM. So only row 1 has readings of its own physical meter and meter
            // type.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_PhysicalMICode\", \"U_MeterType\") VALUES (1, 1, 'MI1', 'PH1', 'RUNH'), (2, 2, 'MI1', 'PH2', 'RUNH')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The try/finally disconnects the company even when loading or an assertion fails.
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "MI1";
                form.Items.Item("1").Click();

                var matrix = (Gui.Matrix)form.Items.Item("DORBEFEN_MIT1").Specific;
                // Cells are numbered as the program numbers them: by the column's place, the row number column first.
                int entryType = 0;
                while (matrix.Columns.Item(entryType).UniqueID != "EntryType") entryType++;
                // Row 1 is locked. Row 2 stays editable, because a reading of PH2 with another
                // meter type does not count for it.
                Assert.False(matrix.CommonSetting.GetCellEditable(1, entryType));
                Assert.True(matrix.CommonSetting.GetCellEditable(2, entryType));
            }
            finally
            {
                // Closes the connection that FreshDatabase.Make opened.
                company.Disconnect();
            }
        }
    }
}
