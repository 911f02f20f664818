// The template checkpoint screen: the maintainable item picked for an inspection checkpoint fills the aspect
// and point type lists with those of the item's aspect points, and its findings are those of its class.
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
    /// Single test of an item pick on an inspection checkpoint: the aspect and point lists, the
    /// item name and the findings all come from the picked item and its class.
    /// </summary>
    public class TemplateCheckpointItemListsTests
    {
        [Fact]
        public void ThePickedItemFillsTheAspectAndPointTypeLists()
        {
            // Same object set as the other checkpoint tests: template checkpoint, maintainable
            // item, inspection, effective meter type and priority.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_tchmi", "PlantMaintenance.TemplateCheckpoint", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Inspection", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // MI1 has two aspect points that share aspect VIB (points BRG and SHF); MI2 has
            // TMP/MOT. Findings LEAK and NOISE are classed under PMP and FAN with no category.
            // Both items are class PMP, so the class findings point to LEAK.
            foreach (var q in new[] {
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\") VALUES ('MI1', 'MI1', 'Pump', 'PMP'), ('MI2', 'MI2', 'Fan', 'PMP')",
                "INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_AspectDescription\", \"U_PointType\", \"U_PointTypeDescription\") VALUES " +
                "('MI1', 1, 'VIB', 'Vibration', 'BRG', 'Bearing'), ('MI1', 2, 'VIB', 'Vibration', 'SHF', 'Shaft'), ('MI2', 1, 'TMP', 'Heat', 'MOT', 'Motor')",
                "INSERT INTO \"@DORBEFEN_OIFN\" (\"Code\", \"Name\", \"U_Description\", \"U_General\") VALUES ('LEAK', 'LEAK', 'Leak', 'N'), ('NOISE', 'NOISE', 'Noise', 'N')",
                "INSERT INTO \"@DORBEFEN_IFN1\" (\"Code\", \"LineId\", \"U_ClassCode\") VALUES ('LEAK', 1, 'PMP'), ('NOISE', 1, 'FAN')" })
                rs.DoQuery(q);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
                // The type is set to IN before the item is picked, so the pick itself fills the
                // lists.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "TypeCmb", "IN" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI1" } });

                // Both combos' valid values are gathered in order, aspect list first, as
                // value=description.
                var lists = new List<string>();
                foreach (var combo in new[] { "AspectCmb", "PointCmb" })
                {
                    var values = ((Gui.ComboBox)form.Items.Item(combo).Specific).ValidValues;
                    for (int i = 0; i < values.Count; i++)
                        lists.Add(values.Item(i).Value + "=" + values.Item(i).Description);
                }
                // VIB appears once although two of MI1's lines carry it, BRG and SHF follow as
                // point types, and MI2's TMP and MOT are absent.
                Assert.Equal(new[] { "VIB=Vibration", "BRG=Bearing", "SHF=Shaft" }, lists);
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH");
                // The item's description Pump is copied into the header's U_MIName.
                Assert.Equal("Pump", header.GetValue("U_MIName", 0).Trim());
                Gui.DBDataSource findings = form.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
                // The first findings line is LEAK, the finding of class PMP; NOISE belongs to FAN.
                Assert.Equal("LEAK", findings.GetValue("U_FindCode", 0).Trim());
            }
            finally
            {
                // The connection is closed whether or not the assertions pass.
                company.Disconnect();
            }
        }
    }
}
