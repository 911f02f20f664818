using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The labour group screen (menu DORBEFEN_74) on a database of its own with 001's labour group object:
    /// a group added there by its code (the field its handlers focus) is stored and found again by that code.
    /// </summary>
    public class LabourGroupAddFindTests
    {
        [Fact]
        public void ALabourGroupAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_cost_labgrp", "ProductionCosting");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_74").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("4").Specific).Value = "WELDERS";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("4").Specific).Value = "WELDERS";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("WELDERS", form.DataSources.DBDataSources.Item("@CT_PC_OLGR").GetValue("Code", 0).Trim());
        }
    }
}
