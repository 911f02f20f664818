// The complaint screen (form type DORBEFEN_Complaint): a right click on a saved complaint (OK mode)
// whose status lets a QC test be made, with its item and revision set, offers the new activity
// entry and, under the quality control submenu, the entry that creates a QC test, while the
// context menu is up; the entries are taken away after.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The class builds its own database, table and fields in the constructor. xUnit creates the
    /// class for each test and calls Dispose afterwards, so every test gets a connected company and
    /// releases it.
    /// </summary>
    public class ComplaintContextMenuTests : IDisposable
    {
        /// <summary>
        /// The connection string names the same database that the constructor checks for and
        /// creates.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_qc5";
        readonly Company company;

        /// <summary>
        /// Order matters: the environment variable is set and the database made to exist before
        /// company.Connect. ConnectionHolder gets the company only after Connect returned 0.
        /// </summary>
        public ComplaintContextMenuTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // The database is created from the postgres maintenance database, because a database
            // cannot be created from a connection to itself.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // ExecuteScalar returns null when pg_database has no matching row, so CREATE
                // DATABASE runs only on the first run against this server.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_qualitycontrol_qc5'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_qualitycontrol_qc5", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // GetByKey returning true means the table already exists, and the whole block is
            // skipped. The three alpha fields are added only in the run that adds the table.
            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            if (!table.GetByKey("DORBEFEN_OCPL"))
            {
                table.TableName = "DORBEFEN_OCPL";
                table.TableDescription = "Complaints";
                // A document-type user table, so the form's @DORBEFEN_OCPL data source can bind to
                // it.
                table.TableType = BoUTBTableType.bott_Document;
                Assert.Equal(0, table.Add());
                // Status, item code and revision are the three values the right-click logic looks
                // at. Each field gets a new UserFieldsMD object, and each Add must return 0.
                foreach (var (name, size) in new[] { ("Status", 10), ("ItemCode", 50), ("RevCode", 20) })
                {
                    var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                    field.TableName = "@DORBEFEN_OCPL";
                    field.Name = name;
                    field.Description = name;
                    field.Type = BoFieldTypes.db_Alpha;
                    field.EditSize = size;
                    Assert.Equal(0, field.Add());
                }
            }
        }

        /// <summary>
        /// Disconnects the company that the constructor connected, after each test.
        /// </summary>
        public void Dispose()
        {
            company.Disconnect();
        }

        /// <summary>
        /// The form is built from inline XML rather than the screen's own form file: one data
        /// source and one edit box named cplCodTbx to right-click on.
        /// </summary>
        [Fact]
        public void ARightClickOnASavedComplaintOffersAnActivityAndTheCreationOfAQCTest()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Six hex characters from a new GUID give each run a fresh form uid next to any form
            // already loaded.
            string uid = "CPL" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string xml = "<Application><forms><action type=\"add\">" +
                "<form uid=\"" + uid + "\" FormType=\"DORBEFEN_Complaint\" title=\"Complaint\" mode=\"1\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"@DORBEFEN_OCPL\"/></action></dbdatasources></datasources>" +
                "<items><action type=\"add\">" +
                "<item uid=\"cplCodTbx\" type=\"16\" left=\"5\" top=\"5\" width=\"100\" height=\"14\"><specific/></item>" +
                "</action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);
            Gui.DBDataSource complaint = application.Forms.Item(uid).DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
            // A new data source may have no row, and SetValue on row 0 needs one, so a row is
            // inserted only when Size is 0.
            if (complaint.Size == 0)
                complaint.InsertRecord(0);
            // Status ST with item A100 and revision R1 is the state in which the header expects
            // both entries to be offered.
            complaint.SetValue("U_Status", 0, "ST");
            complaint.SetValue("U_ItemCode", 0, "A100");
            complaint.SetValue("U_RevCode", 0, "R1");

            bool activityOffered = false, qcTestOffered = false;
            // Setting bubble to true lets the right click go on to the screen's own handlers.
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // Only the before-action pass is checked, since that is while the context menu is
                // being shown. The after pass would overwrite the flags.
                if (!info.BeforeAction)
                    return;
                Gui.Menus entries = application.Forms.Item(uid).Menu;
                activityOffered = entries.Exists("DORBEFEN_MORAddActVty");
                // The QC test entry counts only if the DORBEFEN_SUBQC submenu exists and holds
                // DORBEFEN_CPL_CreateQCTest.
                qcTestOffered = entries.Exists("DORBEFEN_SUBQC") && entries.Item("DORBEFEN_SUBQC").SubMenus.Exists("DORBEFEN_CPL_CreateQCTest");
            };

            // The user's right click on the complaint ("rclick <form> cplCodTbx").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { uid, "cplCodTbx" } });
            // The user's next action closes the menu.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "forms", new List<string>() });

            // The first two asserts check what was offered while the menu was up; the last two
            // check that both entries were removed from the form's menu once it closed.
            Assert.True(activityOffered);
            Assert.True(qcTestOffered);
            Assert.False(application.Forms.Item(uid).Menu.Exists("DORBEFEN_MORAddActVty"));
            Assert.False(application.Forms.Item(uid).Menu.Exists("DORBEFEN_SUBQC"));
        }
    }
}
