/*
 * Checks that initializing a costed route form lists the cost categories from @DORBEFEN_OCCT in
 * combo box 8, with the default category last and selected, and gives grid 22 one row. The test
 * first makes sure the user table and its CostCode and CostName fields exist through the DI API.
 * It then replaces the table's rows over Npgsql, so the expected list does not depend on earlier
 * runs. A bare form holding only the grid and the combo box is built from batch XML under a random
 * UID, and CostedRouteForm.InitializeForm fills it.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The costed route screen (form initializer of DORBEFEN_CostedRoute), opened behind the licence
    /// check on the API tests' database with cost categories in @DORBEFEN_OCCT.
    /// </summary>
    public class CostedRouteScreenTests
    {
        [Fact]
        public void CostCategoryListHoldsTheUsersCategoriesThenTheDefaultOneWhichIsSelected()
        {
            Company company = ApiDatabase.Prepare();
            var table = company.GetBusinessObject(BoObjectTypes.oUserTables) as UserTablesMD;
            // GetByKey returns false when the table is missing, so creation runs only then, and
            // repeat runs reuse the existing table and its fields.
            if (!table.GetByKey("DORBEFEN_OCCT"))
            {
                table.TableName = "DORBEFEN_OCCT";
                table.TableDescription = "Cost Category";
                table.TableType = BoUTBTableType.bott_MasterData;
                // Add returns 0 on success, so any other code fails the test here rather than at
                // the insert further down.
                Assert.Equal(0, table.Add());
                // User fields are stored with the U_ prefix, which is why the insert below writes
                // U_CostCode and U_CostName.
                foreach (var (name, size) in new[] { ("CostCode", 3), ("CostName", 100) })
                {
                    var field = company.GetBusinessObject(BoObjectTypes.oUserFields) as UserFieldsMD;
                    field.TableName = "@DORBEFEN_OCCT";
                    field.Name = name;
                    field.Description = name;
                    field.Type = BoFieldTypes.db_Alpha;
                    field.EditSize = size;
                    Assert.Equal(0, field.Add());
                }
            }
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_api"))
            {
                db.Open();
                // The DELETE clears rows left by other runs, so exactly two categories exist
                // afterwards: 000 Standard and MAT Material only.
                using (var fill = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OCCT"";
                    INSERT INTO ""@DORBEFEN_OCCT"" (""Code"", ""Name"", ""U_CostCode"", ""U_CostName"") VALUES
                    ('00000001', '00000001', '000', 'Standard'), ('00000002', '00000002', 'MAT', 'Material only')", db))
                    fill.ExecuteNonQuery();
            }

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            // An eight-hex-digit random suffix keeps the form UID unique, so repeated loads in one
            // session don't collide with an open form.
            string uid = "FCRT" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // In SAPbouiCOM's item type numbering, 128 is a grid and 113 a combo box. After
            // initializing, the test reads items 22 and 8 back by these UIDs.
            string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"DORBEFEN_CostedRoute\" title=\"Costed Route\">" +
                "<datasources><DataTables><DataTable Uid=\"details\"><Columns><Column Uid=\"Cost\" Type=\"1\" MaxLength=\"20\"/></Columns></DataTable></DataTables></datasources>" +
                "<items><action type=\"add\">" +
                "<item uid=\"22\" type=\"128\"><specific DataTable=\"details\"/></item>" +
                "<item uid=\"8\" type=\"113\"/>" +
                "</action></items></form></action></forms></Application>";
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(uid);

            new CostedRouteForm(ConnectionHolder.Application).InitializeForm(form);

            var categories = (SAPbouiCOM.ComboBox)form.Items.Item("8").Specific;
            Assert.Equal(2, categories.ValidValues.Count);
            // Code 000 is inserted first but is expected last, after MAT. This shows the list is
            // not simply in insertion order.
            Assert.Equal("MAT", categories.ValidValues.Item(0).Value);
            Assert.Equal("000", categories.ValidValues.Item(1).Value);
            Assert.Equal("000", categories.Selected.Value);
            Assert.Equal(1, ((SAPbouiCOM.Grid)form.Items.Item("22").Specific).DataTable.Rows.Count);
        }
    }
}
