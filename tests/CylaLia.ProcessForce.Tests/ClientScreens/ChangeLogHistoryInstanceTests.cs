// The client's change log screen (form type 285) of an add-on object: the history instance the user
// picks opens the object's screen in archive mode with the record as that change stored it. The
// double click passes the licence check of the screens first; the test begins behind it.
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ChangeLogHistoryInstanceTests
    {
        [Fact]
        public void TheFirstInstanceShowsThePropertyNameBeforeItsChange()
        {
            FreshDatabase.Make("sbo_test_clientscreens_history", "OperationProperties", "Wordbook");
            var property = (IOperationInOutProperty)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty);
            property.U_PrpCode = "COLOUR";
            property.U_PrpName = "Colour";
            Assert.Equal(0, property.Add());
            property.U_PrpName = "Shade";
            Assert.Equal(0, property.Update());

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The change log's row: the object, its key and the instance (as the double click reads them).
            Type type = ui.GetType("CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm.ShowHistoryEventHandler");
            object handler = Activator.CreateInstance(type, true);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            type.GetField("objectType", flags).SetValue(handler, "DORBEFEN_OIOP_CODE");
            type.GetField("docEntry", flags).SetValue(handler, property.GetType().GetProperty("Code").GetValue(property));
            type.GetField("instanceNumber", flags).SetValue(handler, "1");
            type.GetMethod("OpenHistoryInstanceForm", flags).Invoke(handler, new object[] { FormDispatcher.Dispatch("DORBEFEN_18") });

            Gui.Form form = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_OIOP_CODE", form.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ARCHIVE_MODE, form.Mode);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIOP");
            Assert.Equal("COLOUR", header.GetValue("U_PrpCode", 0).Trim());
            Assert.Equal("Colour", header.GetValue("U_PrpName", 0).Trim());
        }
    }
}
