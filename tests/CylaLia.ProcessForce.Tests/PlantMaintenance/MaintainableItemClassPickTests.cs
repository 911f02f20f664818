/*
 * Checks that choosing a class on the maintainable item form both sets the header's class and
 * empties its category. Only class PUMPS is seeded. The header starts with class FANS and category
 * MIC2, written straight into the data source without stored records. The reflected choose command
 * then offers PUMPS on the class field.
 */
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
    /// The maintainable item screen's choose-from-list after handler (MaintainableItemEventHandler.OnChooseFromListAfter): a class
    /// picked from its list becomes the item's class and clears the category of the class before.
    /// </summary>
    public class MaintainableItemClassPickTests
    {
        [Fact]
        public void APickedClassClearsTheCategory()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_clspick", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "CommonMasterData.Class");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OCLS\" (\"Code\", \"Name\") VALUES ('PUMPS', 'Pumps')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT");
            // Setting FANS and MIC2 through the data source gives a starting state that the pick
            // must change on both fields.
            header.SetValue("U_MIClass", 0, "FANS");
            header.SetValue("U_MICategory", 0, "MIC2");
            // The arguments are the form, the class field and the class code picked.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiClassTbx", "PUMPS" } });
            Assert.Equal("PUMPS", header.GetValue("U_MIClass", 0).Trim());
            // MIC2 was left over from the earlier class FANS and is emptied by the pick.
            Assert.Equal("", header.GetValue("U_MICategory", 0).Trim());
        }
    }
}
