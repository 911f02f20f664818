// The maintenance order screen (form DORBEFEN_MainOrd): the condition and method columns of a checklist line open
// the data selector with the conditions and method codes of the line's maintainable item, its parent's when it has
// none, each code once (MaintenanceOrderEventHandler, queries GetCurrentMIConditions / GetCurrentMIMethodCodes).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Item rows are seeded with SQL, then the order screen raises the choose event on two
    /// checklist columns. Each selector's grid is read into one list.
    /// </summary>
    public class MaintenanceOrderChecklistSelectorsTests
    {
        [Fact]
        public void TheLinesConditionAndMethodListsAreThoseOfItsItemsParent()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mochk", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule", "PlantMaintenance.Inspection");
            // The finally block disconnects the company even when an assertion fails.
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // SEAL has no conditions or method codes of its own, and PUMP is its parent. So
                // every entry the selectors list must come from PUMP's rows.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_ParentMICode\") VALUES ('PUMP', 'PUMP', NULL), ('SEAL', 'SEAL', 'PUMP')");
                // WORN sits on two PUMP lines, under aspects VIB and TMP, and LOOSE on one. With
                // each code listed once, the condition list is LOOSE=Loose followed by WORN=Worn.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT7\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_Condition\", \"U_ConditionDescription\") VALUES " +
                    "('PUMP', 1, 'VIB', 'WORN', 'Worn'), ('PUMP', 2, 'TMP', 'WORN', 'Worn'), ('PUMP', 3, 'VIB', 'LOOSE', 'Loose')");
                // SENSE is on both method lines, so the method list holds SENSE a single time.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT5\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_MethodCode\") VALUES ('PUMP', 1, 'VIB', 'SENSE'), ('PUMP', 2, 'TMP', 'SENSE')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                application.ActivateMenuItem("1282");
                var line = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR2");
                // A row is inserted only when the line source is empty. Row 0 then gets line
                // number 1 and item SEAL, the item whose lists are wanted.
                if (line.Size == 0) line.InsertRecord(0);
                line.SetValue("U_LineNum", 0, "1");
                line.SetValue("U_MICode", 0, "SEAL");
                var table = form.DataSources.DataTables.Item("Checklist");
                table.Rows.Add(1);
                table.SetValue("LineNo", 0, 1);
                ((Gui.Matrix)form.Items.Item("CheckMtx").Specific).LoadFromDataSource();

                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                var lists = new List<string>();
                // Both columns go through the same steps and append to one list, Condition first.
                // The final comparison therefore fixes the order within each list and between the
                // two.
                foreach (var column in new[] { "Condition", "MethodCode" })
                {
                    // The choose event targets row 1 of the column with the value WORN, and the
                    // selector it opens becomes the active form.
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "CheckMtx", column, "1", "WORN" } });
                    Gui.Form selector = application.Forms.ActiveForm;
                    Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                    var rows = selector.DataSources.DataTables.Item(0);
                    for (int i = 0; i < rows.Rows.Count; i++)
                        lists.Add(column == "Condition" ? rows.GetValue("U_Condition", i) + "=" + rows.GetValue("U_ConditionDescription", i) : (string)rows.GetValue("U_MethodCode", i));
                    // Each selector is closed before the next choose, so the next one read is
                    // again the active form.
                    selector.Close();
                }
                Assert.Equal(new[] { "LOOSE=Loose", "WORN=Worn", "SENSE" }, lists);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
