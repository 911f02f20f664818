// The template checkpoint screen: a meter reading checkpoint (type MR) fills the meter type list with the effective
// meters of the maintainable item picked (the callers' CheckpointType.Meter is MR).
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
    /// Single test that a meter reading checkpoint's meter type list holds only the picked item's
    /// effective meters.
    /// </summary>
    public class TemplateCheckpointMeterTypesTests
    {
        [Fact]
        public void AMeterCheckpointGetsItsItemsMeterTypes()
        {
            // The effective meter type object is among those set up, alongside the checkpoint,
            // item, inspection and priority objects.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_tchem", "PlantMaintenance.TemplateCheckpoint", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Inspection", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\") VALUES ('MI1', 'MI1', 'Pump', 'PMP'), ('MI2', 'MI2', 'Fan', 'PMP')");
            // MI1 has two meters, HRS and KM; MI2 has RPM. Picking MI1 should list only the first
            // two.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\", \"U_TypeName\") VALUES ('MI1', 1, 'HRS', 'Hours'), ('MI1', 2, 'KM', 'Distance'), ('MI2', 1, 'RPM', 'Speed')");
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
                // The type is set to MR before the pick, so the pick fills the meter type list.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "TypeCmb", "MR" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI1" } });

                // Each valid value of EMTypeCmb is rendered as value=description, in list order.
                var list = new List<string>();
                var values = ((Gui.ComboBox)form.Items.Item("EMTypeCmb").Specific).ValidValues;
                for (int i = 0; i < values.Count; i++)
                    list.Add(values.Item(i).Value + "=" + values.Item(i).Description);
                // Only MI1's meters are listed, in line order; MI2's RPM is absent.
                Assert.Equal(new[] { "HRS=Hours", "KM=Distance" }, list);
                // The header type must still be MR after the item pick.
                Assert.Equal("MR", form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH").GetValue("U_Type", 0).Trim());
            }
            finally
            {
                // The company is disconnected even when an assertion fails.
                company.Disconnect();
            }
        }
    }
}
