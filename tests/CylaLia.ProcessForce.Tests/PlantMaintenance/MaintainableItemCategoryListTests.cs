/*
 * Checks that the maintainable item form's category choose only accepts a category of the class
 * already on the header. Two MI categories are seeded, MIC1 for class PUMPS and MIC2 for class
 * FANS. The form is put in menu 1282's mode, the class is written straight to the header data
 * source, and the client's reflected choose command offers each category in turn.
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
    /// The maintainable item screen's choose-from-list piece (MaintainableItemEventHandler.OnChooseFromListBefore): its category
    /// list offers only the maintainable item categories of the item's class.
    /// </summary>
    public class MaintainableItemCategoryListTests
    {
        [Fact]
        public void TheCategoryListOffersOnlyTheCategoriesOfTheClass()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_ctglist", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "CommonMasterData.Category");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OCTG\" (\"Code\", \"Name\", \"U_Entity\", \"U_ClassCode\") VALUES ('MIC1', 'MIC1', 'MI', 'PUMPS'), ('MIC2', 'MIC2', 'MI', 'FANS')");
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
            // The class must be on the header before the choose, since the offered categories are
            // checked against it.
            header.SetValue("U_MIClass", 0, "PUMPS");
            // MIC2 belongs to FANS, not PUMPS, so the category stays empty.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCtgTbx", "MIC2" } });
            Assert.Equal("", header.GetValue("U_MICategory", 0).Trim());
            // MIC1 matches PUMPS and is taken.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCtgTbx", "MIC1" } });
            Assert.Equal("MIC1", header.GetValue("U_MICategory", 0).Trim());
        }
    }
}
