// The test property screen (form type DORBEFEN_TestPrp, its form XML): the user picks the property's
// group in the group code's choose-from-list; the screen's item handler puts the group's code on the
// property and shows the group's name and remarks beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Adds a property group through the document API, loads the property screen under a unique
    /// uid, makes the pick and checks the DB data source and the three user data sources.
    /// </summary>
    public class TestPropertyScreenTests
    {
        [Fact]
        public void AGroupChosenInItsListIsSetOnThePropertyWithItsNameAndRemarks()
        {
            // Both objects are needed, the property for the form and the group for the list's
            // pick.
            FreshDatabase.Make("sbo_test_qc_tstprp", "QualityControl.TestProperty", "QualityControl.TestPropertyGroup");
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The group goes in through the API so that the choose-from-list can find it; Add
            // returns 0 on success, and otherwise ErrorDescription becomes the failure message.
            var group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestPropertyGroup) as ITestPropertyGroup;
            group.Code = "G" + id;
            group.Name = "G" + id;
            // Code "G" plus id is the row key that the list returns, while "GRP" plus id is the
            // group code that the property stores; the asserts tell the two apart.
            group.U_TestPrpGrpCode = "GRP" + id;
            group.U_TestPrpGrpName = "Viscosity";
            group.U_TestPrpGrpRemarks = "at 20 C";
            Assert.True(group.Add() == 0, group.ErrorDescription);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProperty/DORBEFEN_TestPropertyForm.xml"))
                .Replace("uid=\"DORBEFEN_TestPrp\"", "uid=\"TPR" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("TPR" + id);
            // A property code set before the pick lets the last assertion show that the pick
            // leaves it unchanged.
            form.DataSources.DBDataSources.Item("@DORBEFEN_OTPR").SetValue("U_TestPrpCode", 0, "P" + id);

            // The user's pick in the group code's list ("choose <form> tprGrCTbx <group>").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprGrCTbx", "G" + id } });

            // The property stores the group's code GRP plus id, not its row key G plus id.
            Assert.Equal("GRP" + id, form.DataSources.DBDataSources.Item("@DORBEFEN_OTPR").GetValue("U_TestPrpGrpCode", 0).Trim());
            // TsGrCodDs keeps the picked row's key, and the next two sources hold the group's name
            // and remarks.
            Assert.Equal("G" + id, form.DataSources.UserDataSources.Item("TsGrCodDs").ValueEx);
            Assert.Equal("Viscosity", form.DataSources.UserDataSources.Item("TsGrNamDs").ValueEx);
            Assert.Equal("at 20 C", form.DataSources.UserDataSources.Item("TsGrRmkDs").ValueEx);
            Assert.Equal("P" + id, form.DataSources.DBDataSources.Item("@DORBEFEN_OTPR").GetValue("U_TestPrpCode", 0).Trim());
        }
    }
}
