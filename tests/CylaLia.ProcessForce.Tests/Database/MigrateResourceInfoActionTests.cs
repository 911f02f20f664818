/*
 * Checks the action that turns a resource's old info fields into planning information lines and
 * warning fields. The test rebuilds the resource, resource calendar and resource accounting
 * tables. It connects the UI API and adds one resource through the API factory with two info
 * values and a warning. It then loads the action by name, runs it and asserts success. Finally it
 * reads the RSC3 lines and the ORSC warning fields back with SQL.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The upgrade action MigrateResourceInfo (3.9022), run as the setup framework runs it, on a
    /// database of its own with 001's resource objects: a resource's old planning info fields (a
    /// table field reference, a query, the warning) become its planning information lines and
    /// warning fields.
    /// </summary>
    public class MigrateResourceInfoActionTests
    {
        private const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_database_rscinfo";

        private static string Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return Convert.ToString(command.ExecuteScalar());
            }
        }

        [Fact]
        public void OldPlanningInfoFieldsBecomePlanningInformationLines()
        {
            // FreshDatabase.Make is given three table groups: Resources,
            // Calendars.ResourceCalendar and ResourcesAccounting.
            FreshDatabase.Make("sbo_test_database_rscinfo", "Resources", "Calendars.ResourceCalendar", "ResourcesAccounting");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            var resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
            // Code and U_RscCode are both PRESS01, which the checks below query by Code.
            resource.Code = resource.U_RscCode = "PRESS01";
            // Info1 is a table and field reference labelled "Resource", Info2 is a query with no
            // label, and the warning is a further reference.
            resource.U_Info1 = "@MOR16.U_RscCode";
            resource.U_LInfo1 = "Resource";
            resource.U_Info2 = "SELECT 'x'";
            resource.U_Wrnng = "@Dyn.#OprStart";
            Assert.True(resource.Add() == 0, resource.ErrorDescription);

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.MigrateResourceInfo", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            Assert.True(action.Run(null).Success);

            // Each line is label|table|field|variable|query enabled|query, and lines are joined by
            // ';' in LineId order. The reference splits into MOR16 and U_RscCode, keeps its text
            // as the variable and is not a query. The unlabelled query gets "Info 2", Y and its
            // SQL. COALESCE keeps one empty column from blanking the line.
            Assert.Equal("Resource|MOR16|U_RscCode|@MOR16.U_RscCode|N|;Info 2||||Y|SELECT 'x'", Scalar(
                @"SELECT string_agg(COALESCE(""U_PlanningInfo"", '') || '|' || COALESCE(""U_Table"", '') || '|' || COALESCE(""U_Field"", '') || '|' ||
                COALESCE(""U_SqlVariable"", '') || '|' || COALESCE(""U_IsSqlQueryEnabled"", '') || '|' || COALESCE(""U_SqlQuery"", ''), ';' ORDER BY ""LineId"")
                FROM ""@DORBEFEN_RSC3"" WHERE ""Code"" = 'PRESS01'"));
            // Here there is no COALESCE, so all four warning fields must be set, or the whole
            // value reads "". "@Dyn.#OprStart" splits into Dyn and #OprStart, keeps the full text
            // as the variable and is not a query.
            Assert.Equal("Dyn|#OprStart|@Dyn.#OprStart|N", Scalar(
                @"SELECT ""U_WarningTable"" || '|' || ""U_WarningField"" || '|' || ""U_WarningSqlVariable"" || '|' || ""U_IsWarnSqlEnabled"" FROM ""@DORBEFEN_ORSC"" WHERE ""Code"" = 'PRESS01'"));
        }
    }
}
