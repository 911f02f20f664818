using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.StandardHours;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using System.Reflection;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The database install as 001's own nested update builds it (the Database assembly's tables,
    /// reports, authorizations, actions and alerts; the version read from U_DbVer), on a new
    /// database of its own, then a second time.
    /// </summary>
    public class InstallTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        // Of its own per test run: other checkouts run the same test on the same server.
        private static readonly string DatabaseName = "sbo_test_install_" + System.Diagnostics.Process.GetCurrentProcess().Id;

        private static void NewDatabase()
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)", connection))
                    drop.ExecuteNonQuery();
                using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, connection))
                    create.ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
        }

        private static object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        private static Setup Setup()
        {
            return new Setup(string.Empty, new List<ICustomField>(), true,
                "CylaLia.ProcessForce.Database.dll",
                "CylaLia.ProcessForce.Database.Tables",
                "CylaLia.ProcessForce.Database.Reports",
                "CylaLia.ProcessForce.Database.Authorizations",
                "CylaLia.ProcessForce.Database.Actions",
                "CylaLia.ProcessForce.Database.Alerts")
            {
                GetCurrentDbNumber = () =>
                {
                    double version;
                    double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"),
                        NumberStyles.Any, CultureInfo.InvariantCulture, out version);
                    return version;
                },
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            };
        }

        [Fact]
        public void InstallCreatesTablesFieldsAndObjectsAndASecondRunChangesNothing()
        {
            NewDatabase();
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));

            Setup first = Setup();
            Assert.True(first.IsUpdateRequired(true));
            first.Update();

            Assert.NotNull(Scalar("SELECT 1 FROM information_schema.columns WHERE table_name = '@DORBEFEN_OSHF' AND column_name = 'U_ShfCode'"));
            Assert.NotNull(Scalar("SELECT 1 FROM \"OUDO\" WHERE \"Code\" = 'DORBEFEN_Config'"));
            Assert.Equal("1", Convert.ToString(Scalar("SELECT \"U_DbVer\" FROM \"@DORBEFEN_CONFIG\" WHERE \"Code\" = '1'"), CultureInfo.InvariantCulture));
            // The manufacturing order's object holds its scrap lines; the dropped documents table it still lists is passed over.
            Assert.NotNull(Scalar("SELECT 1 FROM \"UDO1\" WHERE \"Code\" = 'DORBEFEN_ManufacOrd' AND \"TableName\" = 'DORBEFEN_MOR4'"));

            // Every lines table carries the line number the add-on reads; a saved line keeps its number
            // and a new one takes the next, after a deleted line too.
            var details = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            details.Code = details.Name = details.U_ItemCode = "RM1";
            foreach (string revision in new[] { "R1", "R2" })
            {
                details.Revisions.Add();
                details.Revisions.U_Code = revision;
            }
            Assert.True(details.Add() == 0, details.ErrorDescription);
            details.Revisions.DelRowAtPos(0);
            details.Revisions.Add();
            details.Revisions.U_Code = "R3";
            Assert.True(details.Update() == 0, details.ErrorDescription);
            Assert.Equal("R2:2,R3:3", Scalar("SELECT string_agg(\"U_Code\" || ':' || \"U_LineNum\", ',' ORDER BY \"U_LineNum\") FROM \"@DORBEFEN_IDT1\" WHERE \"Code\" = 'RM1'"));

            // The API's manufacturing order has the child tables of the object the install made.
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            order.U_ItemCode = "FG1";
            order.Items.U_ItemCode = "RM1";
            Assert.True(order.Add() == 0, order.ErrorDescription);

            // The standard hours screen's default configuration (8:00 to 17:00) is stored as the time
            // fields hold times (800) and read back as times.
            Type standardHoursForm = Type.GetType("CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours.ResourceCalendarStandardHoursForm, CylaLia.ProcessForce.UI");
            standardHoursForm.GetMethod("CreateConfiguration", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.Equal(800, Convert.ToInt32(Scalar("SELECT \"U_MondayStart\" FROM \"@DORBEFEN_ORSH\" WHERE \"Code\" = '00000001'")));
            var hours = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTO001) as IResourceCalendarStandardHours;
            Assert.True(hours.GetByKey("00000001") == 0, hours.ErrorDescription);
            Assert.Equal(new TimeSpan(17, 0, 0), hours.U_FridayEnd.TimeOfDay);

            Setup second = Setup();
            Assert.False(second.IsUpdateRequired(true));
            second.Update();
            Assert.Empty(second.Log.Added);
            NpgsqlConnection.ClearAllPools();
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                using (var drop = new NpgsqlCommand("DROP DATABASE " + DatabaseName + " WITH (FORCE)", connection))
                    drop.ExecuteNonQuery();
            }
        }
    }
}
