// The manufacturing order's user-defined fields side form (form type -DORBEFEN_ManufacOrd): its handler is found by
// the event framework; the order window's load keys the side form to the window, and a changed field on the side form
// reads the order from that window, recalculates it and writes it back. The stand-in client has no side form, so the
// order window stands in for it (the events are raised on it as the client raises them on the side form).
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class ManufacturingOrderUdfSideFormTests
    {
        const string Database = "sbo_test_manufacturingorder_udf";

        static PItemEvent Raise(Gui.Form form, Gui.BoEventTypes type, bool before, string item, bool changed)
        {
            var e = (Gui.ItemEvent)typeof(Gui.ItemEvent).GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { form, type, before, item, "", -1 });
            typeof(Gui.ItemEvent).GetProperty("ItemChanged").SetValue(e, changed);
            return new PItemEvent(form.UniqueID, e);
        }

        [Fact]
        public void AChangedSideFormFieldReloadsTheOrderOfTheWindowItBelongsTo()
        {
            FreshDatabase.Make(Database, "ManufacturingOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            object handler = ItemEventRegister.GetProperEvent("-DORBEFEN_ManufacOrd");
            Assert.Equal("ManufacturingOrderUdfEventHandler", handler.GetType().Name);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            header.SetValue("U_ItemCode", 0, "MO-UDF");
            header.SetValue("U_Quantity", 0, "7");

            var args = new object[] { form.UniqueID, Raise(form, Gui.BoEventTypes.et_FORM_LOAD, true, "", false) };
            handler.GetType().GetMethod("OnFormLoadBefore").Invoke(handler, args);
            Assert.Equal(form.UniqueID, FormDataHolder.GetResource(form.UDFFormUID, "parentForm"));

            args = new object[] { form.UDFFormUID, Raise(form, Gui.BoEventTypes.et_VALIDATE, false, "docEntry", true) };
            handler.GetType().GetMethod("OnValidateAfter").Invoke(handler, args);
            Assert.Equal("MO-UDF", header.GetValue("U_ItemCode", 0).Trim());
            Assert.Equal(7d, double.Parse(header.GetValue("U_Quantity", 0), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
