// The template checkpoint screen: a checkpoint whose type becomes inspection (IN) after its maintainable item was
// picked gets the item's aspects and point types and has its meter type locked (the callers' CheckpointType.Points
// is IN).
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
    /// Single test that changing the type to IN after the item was picked fills the aspect and
    /// point lists and locks the meter type.
    /// </summary>
    public class TemplateCheckpointInspectionTypeTests
    {
        [Fact]
        public void TheInspectionTypeGetsTheItemsAspects()
        {
            // The database holds the objects the checkpoint screen reads: maintainable item,
            // inspection, effective meter type and priority.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_tchin", "PlantMaintenance.TemplateCheckpoint", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Inspection", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Item MI1 (class PMP) has a single aspect point, aspect VIB with point type BRG, so
            // each list should end up with exactly one entry.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\") VALUES ('MI1', 'MI1', 'Pump', 'PMP')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_AspectDescription\", \"U_PointType\", \"U_PointTypeDescription\") VALUES " +
                "('MI1', 1, 'VIB', 'Vibration', 'BRG', 'Bearing')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The reflected Run method is shared by the set and choose commands below.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
                // The type is first set to CI so that the item is picked while the checkpoint is
                // not an inspection.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "TypeCmb", "CI" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI1" } });
                // Only this later change to IN may fill the lists from the item already picked.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "TypeCmb", "IN" } });

                // The aspect list's entries come first, then the point list's, each rendered as
                // value=description.
                var lists = new List<string>();
                foreach (var combo in new[] { "AspectCmb", "PointCmb" })
                {
                    var values = ((Gui.ComboBox)form.Items.Item(combo).Specific).ValidValues;
                    for (int i = 0; i < values.Count; i++)
                        lists.Add(values.Item(i).Value + "=" + values.Item(i).Description);
                }
                // Exactly one aspect and one point type are expected, taken from MI1's aspect
                // point.
                Assert.Equal(new[] { "VIB=Vibration", "BRG=Bearing" }, lists);
                // The meter type combo must be disabled once the checkpoint is an inspection.
                Assert.False(form.Items.Item("EMTypeCmb").Enabled);
            }
            finally
            {
                // The company is disconnected even when an assertion fails.
                company.Disconnect();
            }
        }
    }
}
