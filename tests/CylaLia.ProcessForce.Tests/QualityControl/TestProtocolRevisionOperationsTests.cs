// The test protocol screen: a revision picked for the protocol's item (the data selector's U_Code)
// becomes the protocol's revision, and its operation list is refilled with the operations of that
// revision's bill of materials (after an empty entry), the operation chosen before cleared.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class TestProtocolRevisionOperationsTests
    {
        [Fact]
        public void APickedRevisionGivesTheOperationsOfItsBillOfMaterials()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tclrevopr", "QualityControl.TestProtocol", "BillOfMaterials", "Operations");
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'MIX', 'Mixing'), ('2', '2', 'FILL', 'Filling'), ('3', '3', 'PACK', 'Packing')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'JAM', 'R1'), ('B2', 'B2', 'JAM', 'R2')",
                    "INSERT INTO \"@DORBEFEN_BOM12\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_OprCode\") VALUES ('B1', 1, 'RT', 'PACK'), ('B2', 1, 'RT', 'MIX'), ('B2', 2, 'RT', 'FILL'), ('B2', 3, 'RT2', 'MIX')",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCL" + id + "\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCL" + id);
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCL");
                header.SetValue("U_ItemCode", 0, "JAM");
                header.SetValue("U_RevCode", 0, "R1");
                header.SetValue("U_TrsOprCode", 0, "PACK");

                // The revision R2 picked in the data selector the screen opened.
                DataSelectorHolder.FormUid = "SEL" + id;
                var registrations = (System.Collections.IEnumerable)typeof(EventRegisterHelper)
                    .GetProperty("Registrations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                var handler = registrations.Cast<object>()
                    .Select(r => r.GetType().GetField("Handler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(r))
                    .OfType<ApplicationItemEvent>().Single(h => h.GetType().Name == "TestProtocolEventHandler");
                handler.OnDataSelectionAfter(form.UniqueID, new SortedList<int, Dictionary<string, object>>
                {
                    { 1, new Dictionary<string, object> { { "U_Code", "R2" } } },
                });

                Assert.Equal("R2", header.GetValue("U_RevCode", 0).Trim());
                Assert.Equal("", header.GetValue("U_TrsOprCode", 0).Trim());
                var operations = ((Gui.ComboBox)form.Items.Item("trsOprCmb").Specific).ValidValues;
                var listed = Enumerable.Range(0, operations.Count).Select(i => operations.Item(i).Value + "=" + operations.Item(i).Description).ToList();
                Assert.Equal(new List<string> { "=", "FILL=Filling", "MIX=Mixing" }, listed);
            }
            finally
            {
                DataSelectorHolder.FormUid = null;
                company.Disconnect();
            }
        }
    }
}
