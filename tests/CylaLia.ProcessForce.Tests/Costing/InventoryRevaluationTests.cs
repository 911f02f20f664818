using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The inventory revaluation handler (form type 70001) on a database of its own with the add-on
    /// installed: saving a revaluation of production order type gives the new price of a standard-valued
    /// item to its costing of the company's cost category ("000"), in the revalued warehouse's line.
    /// </summary>
    public class InventoryRevaluationTests
    {
        private const string Server = "Host=127.0.0.1;Username=postgres";
        private static readonly string DatabaseName = "sbo_test_cost_reval_" + System.Diagnostics.Process.GetCurrentProcess().Id;

        private static void Execute(string database, string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        private static string Lines()
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(@"SELECT string_agg(concat_ws(' ', ""U_WhsCode"", ""U_ItemCost""::numeric(10,2), ""U_Total""::numeric(10,2)), ', ' ORDER BY ""Code"", ""LineId"") FROM ""@DORBEFEN_ITC1""", connection))
                    return Convert.ToString(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        private static PBusinessObjectInfo Event(string formUid, bool before, string objectKey)
        {
            var info = new Gui.BusinessObjectInfo();
            foreach (var value in new Dictionary<string, object> { { "FormUID", formUid }, { "FormTypeEx", "70001" }, { "BeforeAction", before },
                { "ActionSuccess", true }, { "Type", "162" }, { "ObjectKey", objectKey }, { "EventType", Gui.BoEventTypes.et_FORM_DATA_ADD } })
                typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
            return new PBusinessObjectInfo(info);
        }

        [Fact]
        public void TheNewPriceOfAStandardItemGoesToItsCompanyCostingInTheRevaluedWarehouse()
        {
            Execute("postgres", "DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)");
            Execute("postgres", "CREATE DATABASE " + DatabaseName);
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll",
                "CylaLia.ProcessForce.Database.Tables", "CylaLia.ProcessForce.Database.Reports", "CylaLia.ProcessForce.Database.Authorizations",
                "CylaLia.ProcessForce.Database.Actions", "CylaLia.ProcessForce.Database.Alerts")
            {
                GetCurrentDbNumber = () => 0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            }.Update();

            Execute(DatabaseName, @"UPDATE ""OADM"" SET ""PriceSys"" = 'Y';
                INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""EvalSystem"") VALUES ('STD1', 'Standard item', 'S');
                INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('STD1', 'STD1', 'STD1');
                INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"") VALUES ('STD1', 1, 'R1', 'Y');
                INSERT INTO ""@DORBEFEN_OITC"" (""Code"", ""Name"", ""U_ItemCode"", ""U_RevCode"", ""U_CostCategoryCode"") VALUES ('C1', 'C1', 'STD1', 'R1', '000'), ('C2', 'C2', 'STD1', 'R1', 'MAT');
                INSERT INTO ""@DORBEFEN_ITC1"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_ItemCost"", ""U_Total"") VALUES
                    ('C1', 1, 'Y', '01', 10, 15), ('C1', 2, 'Y', '02', 10, 15), ('C2', 1, 'Y', '01', 20, 20);
                INSERT INTO ""OMRV"" (""DocEntry"", ""DocNum"", ""RevalType"") VALUES (7, 7, 'P');
                INSERT INTO ""MRV1"" (""DocEntry"", ""LineNum"", ""ItemCode"", ""Price"", ""WhsCode"") VALUES (7, 0, 'STD1', 12.5, '01');");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            string uid = "REV" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"70001\" title=\"Inventory Revaluation\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OMRV\"/></action></dbdatasources></datasources>" +
                "</form></action></forms></Application>";
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.DBDataSource header = ConnectionHolder.Application.Forms.Item(uid).DataSources.DBDataSources.Item("OMRV");
            if (header.Size == 0) header.InsertRecord(0);
            header.SetValue("RevalType", 0, "P");

            Type handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation.ItemRevaluationDataEventHandler", true);
            object handler = Activator.CreateInstance(handlerType);
            handlerType.GetMethod("OnFormDataAddBefore").Invoke(handler, new object[] { Event(uid, true, string.Empty) });
            handlerType.GetMethod("OnFormDataAddAfter").Invoke(handler, new object[] { Event(uid, false, "<DocumentParams><DocEntry>7</DocEntry></DocumentParams>") });

            Assert.Equal("01 12.50 17.50, 02 10.00 15.00, 01 20.00 20.00", Lines());
            company.Disconnect();
        }
    }
}
