/*
 * Seeds one test protocol group through Npgsql, opens the template screen in add mode with the
 * handlers registered, and runs a choose on the group box. The chosen group's code is then
 * expected in the header's U_GrpCode, and its name in the TemGrNmDs user data source.
 */
using System.Reflection;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The test protocol template screen (menu DORBEFEN_60) with its item handler: a group picked in the
    /// group box's list becomes the template's group, and the group's name shows beside it.
    /// </summary>
    public class TestProtocolTemplateGroupPickTests
    {
        [Fact]
        public void PickedGroupBecomesTheTemplatesGroupWithItsName()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_tptgrp", "QualityControl.TestProtocolTemplate", "QualityControl.TestProtocolGroup");
            // The connection string names the database that was just made, so the group row lands
            // in this test's own database on the local PostgreSQL server.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_tptgrp"))
            {
                db.Open();
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OTCG"" (""Code"", ""Name"", ""U_GrpCode"", ""U_GrpName"") VALUES ('1', '1', 'VIS', 'Visual checks')", db))
                    insert.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_60").LoadForm();
            // The choose below runs in add mode.
            application.ActivateMenuItem("1282");
            // A choose with Code 1 picks the VIS group; Commands.Run is reached through reflection
            // because it is not public.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tptGrCTbx", "1" } });

            // The header stores the group's code VIS, not its table Code 1.
            Assert.Equal("VIS", form.DataSources.DBDataSources.Item("@DORBEFEN_OTPT").GetValue("U_GrpCode", 0).Trim());
            Assert.Equal("Visual checks", form.DataSources.UserDataSources.Item("TemGrNmDs").ValueEx);
        }
    }
}
