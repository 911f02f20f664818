/*
 * Checks that the register form's data-load handling sets the form mode from the loaded record's
 * status: a closed register gives view mode and an open one gives OK mode. Two registers are added
 * through the API's document factory, and the form is opened through the dispatcher. Each register
 * is then read into the form, followed by a form data load event raised by hand through
 * reflection. The constructor makes the database and Dispose disconnects it.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// The inventory registry screen (menu DORBEFEN_OIRG, form DORBEFEN_InvReg) on a database of its own
    /// with 001's register object (DORBEFEN_OIRG over @DORBEFEN_OIRG and its lines @DORBEFEN_IRG1),
    /// opened behind the licence check as its menu entry would open it once the licence is granted.
    /// </summary>
    public class InventoryRegistryScreenTests : IDisposable
    {
        readonly Company company;

        public InventoryRegistryScreenTests()
        {
            company = FreshDatabase.Make("sbo_test_invregistry", "InventoryRegister");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void AClosedRegisterOpensInViewModeAnOpenOneInOkMode()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Adds a register with one line. Add returns 0 on success; otherwise the assert
            // reports ErrorDescription.
            IInventoryRegister Register(InventoryRegisterStatus status)
            {
                var register = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                register.U_Status = status;
                register.U_DocDate = DateTime.Today;
                register.Lines.U_ItemCode = "A";
                register.Lines.U_Quantity = 2;
                Assert.True(register.Add() == 0, register.ErrorDescription);
                return register;
            }
            // The closed register is added and loaded before the open one, so the second load must
            // change the mode that the first load set.
            IInventoryRegister closed = Register(InventoryRegisterStatus.Closed);
            IInventoryRegister open = Register(InventoryRegisterStatus.Open);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OIRG").LoadForm();
            Assert.Equal("DORBEFEN_InvReg", form.TypeEx);

            // The client reads the record into the form, then raises the data load event (after).
            void Load(IInventoryRegister register)
            {
                register.LoadToForm(form);
                // The event's properties are set by reflection. FormUID and Type tie it to this
                // form and to the register object, and BeforeAction false with ActionSuccess true
                // marks it as the after-event.
                var info = new Gui.BusinessObjectInfo();
                foreach (var value in new System.Collections.Generic.Dictionary<string, object>
                {
                    { "FormUID", form.UniqueID }, { "FormTypeEx", form.TypeEx }, { "EventType", Gui.BoEventTypes.et_FORM_DATA_LOAD },
                    { "BeforeAction", false }, { "ActionSuccess", true }, { "Type", "DORBEFEN_OIRG" },
                })
                    typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
                // RaiseFormDataEvent is non-public. It is invoked on the application held by
                // ConnectionHolder, which is the one connected at the start of the test.
                typeof(Gui.Application).GetMethod("RaiseFormDataEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ConnectionHolder.Application, new object[] { info });
            }

            Load(closed);
            Assert.Equal(Gui.BoFormMode.fm_VIEW_MODE, form.Mode);
            Load(open);
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
        }
    }
}
