// The maintenance order screen (form DORBEFEN_MainOrd): a right click on a meter reading checklist line (type MR)
// that has meter readings offers the line's reading history (MaintenanceOrderContextMenuInitializer looks the
// readings up in the meter reading table for the callers' CheckpointType.chckpType_MeterMeasurement, which is MR).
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
    public class MaintenanceOrderMeterHistoryMenuTests
    {
        [Fact]
        public void AMeterLineWithReadingsOffersItsHistory()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mohis", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule", "PlantMaintenance.MeterReading");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Meter check";
                form.Items.Item("1").Click();
                // After menu 1281 the same job scope is typed and button 1 pressed. The form must
                // then be in OK mode, and the DocEntry read next comes from the order it shows.
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Meter check";
                form.Items.Item("1").Click();
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                string docEntry = form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR").GetValue("DocEntry", 0).Trim();
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMRD\" (\"DocEntry\", \"DocNum\", \"U_MaintenanceOrder\", \"U_MaintenanceOrderCheckpointLineNum\") VALUES (7, 7, '" + docEntry + "', 1)");

                var line = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR2");
                // The line source can be empty here, and SetValue at row 0 needs a record.
                if (line.Size == 0) line.InsertRecord(0);
                line.SetValue("LineId", 0, "1");
                // LineId 1 matches the reading's checkpoint line number, and type MR is the meter
                // reading type the lookup uses.
                line.SetValue("U_Type", 0, "MR");
                var table = form.DataSources.DataTables.Item("Checklist");
                table.Rows.Add(1);
                table.SetValue("LineNo", 0, 1);
                ((Gui.Matrix)form.Items.Item("CheckMtx").Specific).LoadFromDataSource();

                var offered = new List<string>();
                // On the before-action pass of a right click on this form, the handler copies
                // every UID in the form's menu. bubble stays true so the click carries on to the
                // screen's own handling.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (!info.BeforeAction || info.FormUID != form.UniqueID) return;
                    for (int i = 0; i < form.Menu.Count; i++) offered.Add(form.Menu.Item(i).UID);
                };
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // Right-clicks the checklist matrix, Type column, row 1.
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "CheckMtx", "Type", "1" } });

                Assert.Contains("DORBEFEN_MaintainableItem_ShowRecordsHistory", offered);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
