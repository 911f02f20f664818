using System;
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The document status change wizard (menu DORBEFEN_DocStaChaWiz) on a database of its own with 001's
    /// resource groups, opened behind the licence check: the order statuses ticked on its first step show the
    /// statuses those orders can be changed to.
    /// </summary>
    public class DocumentStatusChangeWizardTests : IDisposable
    {
        readonly Company company;

        public DocumentStatusChangeWizardTests()
        {
            company = FreshDatabase.Make("sbo_test_docstatuswizard", "Resources");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheTickedStatusesShowTheStatusesTheyCanChangeTo()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DocStaChaWiz").LoadForm();
            var available = (Gui.StaticText)form.Items.Item("AvStatVal").Specific;

            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "relChck", "Y" } });
            Assert.Equal("started, not scheduled, scheduled, finished", available.Caption);

            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "startChck", "Y" } });
            Assert.Equal("finished", available.Caption);
        }
    }
}
