/*
 * A test that checks the forecast screen by finding a forecast and then editing a month. It
 * creates or reuses a PostgreSQL database, connects the UI API to it, and creates only the
 * forecast, item details and configuration tables through Setup. It stores a forecast with two
 * monthly quantities through the Forecast object, finds it on the screen by its code, and checks
 * one quantity column per month. It then types a third month and presses the button again. The
 * stored lines are read back with SQL.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using Npgsql;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Mrp
{
    /// <summary>
    /// The forecast screen (menu DORBEFEN_Forecast), opened behind the licence check on a database of
    /// its own that holds 001's forecast, item details and column layout tables: a forecast found by
    /// its code shows one line per item, revision and warehouse, with a quantity column per month of
    /// its range holding the stored quantities, and a quantity typed into a month is stored by Update.
    /// </summary>
    public class ForecastScreenTests
    {
        /// <summary>
        /// The server part of the connection string. The database name is added to it for each
        /// connection.
        /// </summary>
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_gantt_fc";

        [Fact]
        public void FoundForecastShowsItsQuantitiesPerMonth()
        {
            // The database is created only when pg_database does not list it. Later runs reuse it,
            // which is why each forecast code below is unique.
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = '" + DatabaseName + "'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, admin))
                            create.ExecuteNonQuery();
            }
            // The environment variable is set before Connect, so the connection below uses this
            // database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            var company = (SAPbobsCOM.Company)application.Company.GetDICompany();
            // ConnectionHolder gets the DI company before the tables are created and the forecast
            // is added.
            ConnectionHolder.Initialize(null, company);
            ConnectionHolder.Application = application;
            // The typeof on a type from CylaLia.ProcessForce.Database needs that assembly loaded,
            // so it is loaded before Setup is given that dll name.
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll",
                "CylaLia.ProcessForce.Database.Tables.MRP.Forecast", "CylaLia.ProcessForce.Database.Tables.ItemDetails",
                "CylaLia.ProcessForce.Database.Tables.Configuration")
            {
                // tables only: no upgrade actions, no version written
                GetCurrentDbNumber = () => 0.0,
                GetRequiredDbNumber = () => 0.0,
                CreateProgressBar = false,
                OmmitActions = true,
            }.Update();

            // Eight hex characters from a new Guid give each run its own code, so forecasts kept
            // in the reused database do not clash.
            string code = "F" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var forecast = new Forecast(string.Empty);
            forecast.Code = code;
            forecast.Name = code;
            forecast.U_ForecastCode = code;
            forecast.U_ForecastName = "First quarter";
            forecast.U_StartDate = new DateTime(2026, 1, 1);
            // The range covers three months in month view, but lines are stored only for the first
            // two: 5 in the first month and 7 in the second.
            forecast.U_EndDate = new DateTime(2026, 3, 1);
            forecast.U_View = ViewType.Month;
            forecast.U_OwnerCode = "manager";
            forecast.Rows.U_ItemCode = "FC-ITEM";
            forecast.Rows.U_RevCode = "R1";
            forecast.Rows.U_WhsCode = "01";
            forecast.Rows.U_Date = new DateTime(2026, 1, 1);
            forecast.Rows.U_Quantity = 5;
            // Rows.Add comes between the two lines' values. The second line's values have no Add
            // after them and are still stored, as the final read shows.
            forecast.Rows.Add();
            forecast.Rows.U_ItemCode = "FC-ITEM";
            forecast.Rows.U_RevCode = "R1";
            forecast.Rows.U_WhsCode = "01";
            forecast.Rows.U_Date = new DateTime(2026, 2, 1);
            forecast.Rows.U_Quantity = 7;
            // Add returns 0 on success. On failure the assertion message is the ErrorDescription.
            Assert.True(forecast.Add() == 0, forecast.ErrorDescription);

            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Forecast").LoadForm();
            // The form goes into find mode before the code is typed, so pressing item "1" searches
            // by FCodeTbx.
            form.Mode = Gui.BoFormMode.fm_FIND_MODE;
            Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form, form.Items.Item("FCodeTbx"), code });
            actions.GetMethod("Press", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { form, form.Items.Item("1"), Gui.BoCellClickType.ct_Regular });

            Gui.DataTable rows = form.DataSources.DataTables.Item("Rows");
            Assert.Equal("FC-ITEM", Convert.ToString(rows.GetValue("ItemCode", 0)));
            // The month columns are named D followed by the year, month and day digits of the
            // month's first day. The third month has no stored line, so it reads 0.
            Assert.Equal(5.0, Convert.ToDouble(rows.GetValue("D20260101", 0)));
            Assert.Equal(7.0, Convert.ToDouble(rows.GetValue("D20260201", 0)));
            Assert.Equal(0.0, Convert.ToDouble(rows.GetValue("D20260301", 0)));
            var matrix = (Gui.Matrix)form.Items.Item("RowsMtx").Specific;
            // The last matrix column is the third month, so the columns end at the range's end
            // date.
            Assert.Equal("D20260301", matrix.Columns.Item(matrix.Columns.Count - 1).UniqueID);

            // a quantity typed into March is stored by Update, one line per month that has one
            actions.GetMethod("SetCell", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form, form.Items.Item("RowsMtx"), "D20260301", 1, "9" });
            actions.GetMethod("Press", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { form, form.Items.Item("1"), Gui.BoCellClickType.ct_Regular });
            using (var db = new NpgsqlConnection(Server + ";Database=" + application.Company.DatabaseName))
            {
                db.Open();
                // The lines are aggregated as month=quantity in date order. The two earlier lines
                // stay 5 and 7, and 9 is added for the third month.
                using (var read = new NpgsqlCommand("SELECT string_agg(to_char(\"U_Date\", 'MM') || '=' || \"U_Quantity\"::int, ',' ORDER BY \"U_Date\") FROM \"@DORBEFEN_MFC1\" WHERE \"Code\" = '" + code + "'", db))
                    Assert.Equal("01=5,02=7,03=9", Convert.ToString(read.ExecuteScalar()));
            }
        }
    }
}
