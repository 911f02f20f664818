/*
 * Exercises the relations grid's delete entry end to end through the UI layer, on a database built
 * for each test. Each test seeds orders 501 to 503 and two relations of order 501, opens the
 * screen, stores order 501 as the form's parentMor resource, and fills the grid by invoking the
 * static LoadRelations through reflection, passing only the form. The user's right-click on grid
 * row 1 and the menu pick are replayed, in that order, through the non-public
 * SAPbouiCOM.Commands.Run. Results are read from three places: the grid's Data table, the form
 * mode, and the relation model that FormDataHolder keeps under MOR501, which is MOR followed by
 * the order's DocEntry.
 */
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The relations screen of a manufacturing order (DORBEFEN_MORRel): the delete entry of its grid's right-click menu
    /// (ManufacturingOrderRelationsContextMenuInitializer / ...ContextMenuEventHandler) takes the clicked relation off the
    /// grid and keeps its delete pending for the order.
    /// </summary>
    public class ManufacturingOrderRelationsDeleteTests
    {
        /// <summary>
        /// Checks all three effects of one delete: the row leaves the grid, the form goes to update
        /// mode, and the relation's Code joins the pending delete list.
        /// </summary>
        [Fact]
        public void TheDeleteEntryTakesTheClickedRelationOffTheGridAndKeepsItsDeletePending()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_reldel", "ManufacturingOrder", "ManufacturingRelations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Order 501 takes REL-B from order 502 on its line 1 and REL-C from order 503 on its line 2.
            rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Quantity"") VALUES (501, 501, 'REL-P', 10), (502, 502, 'REL-B', 20), (503, 503, 'REL-C', 30)");
            // Both relations hang off order 501 but on different parent lines. The pending list
            // records their Codes REL1 and REL2, while the grid is read by ItemCode, REL-B and
            // REL-C.
            rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OMAR"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Quantity"", ""U_ParentDocEntry"", ""U_ParentLineNum"", ""U_ChildDocEntry"", ""U_ChildLineNum"", ""U_ChildType"")
                VALUES ('REL1', 'REL1', 'REL-B', 4, 501, 1, 502, 0, 'HR'), ('REL2', 'REL2', 'REL-C', 6, 501, 2, 503, 0, 'HR')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // As the order's relations button opens it: the screen, its parent order, its relations.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OMAR").LoadForm();
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.DocEntry = 501;
            FormDataHolder.SetResource(form.UniqueID, "parentMor", order);
            // LoadRelations is static, so Invoke gets a null target and the form as its only
            // argument.
            Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationsForm")
                .GetMethod("LoadRelations").Invoke(null, new object[] { form });
            // Set after loading, so that the update mode seen later can only come from the delete
            // and not from filling the grid.
            form.Mode = Gui.BoFormMode.fm_OK_MODE;
            Gui.DataTable data = form.DataSources.DataTables.Item("Data");
            // Both relations must be shown first, or the one-row check after the delete would
            // prove nothing.
            Assert.Equal(2, data.Rows.Count);

            // The user right-clicks the second row (REL-C) and picks the delete entry from the menu shown.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Grid row "1" counts from zero, so it is REL-C's row. The right-click comes before
            // the menu pick, as it does for a user.
            run.Invoke(null, new object[] { application, "rclick", new[] { form.UniqueID, "DataGrid", "ItemCode", "1" }.ToList() });
            // The menu id joins the entry, the form's UniqueID and the row with |, for example
            // MorRelDel|<form>|1 for the second row.
            run.Invoke(null, new object[] { application, "menu", new[] { "MorRelDel|" + form.UniqueID + "|1" }.ToList() });
            try
            {
                // Rows.Count falls to one, so the row is taken out of the data table rather than
                // hidden, and the row left is REL-B.
                Assert.Equal(new[] { "REL-B" }, Enumerable.Range(0, data.Rows.Count).Select(i => (string)data.GetValue("ItemCode", i)).ToArray());
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                // The model is fetched under the order's key MOR501, not under the form's UniqueID
                // used for parentMor.
                var pending = (ManufacturingAdvancedRelationsModel)FormDataHolder.GetResource("MOR501", "relationModel");
                // The Code REL2 is recorded, not the item code REL-C that the grid shows.
                Assert.Equal(new[] { "REL2" }, pending.relationsToBeDeleted.ToArray());
            }
            finally
            {
                // Clearing MOR501 keeps this pending model from carrying into a later test that
                // uses the same key.
                FormDataHolder.Clear("MOR501");
                form.Close();
            }
        }

        /// <summary>
        /// Guards that a delete adds to an existing pending model instead of replacing it: the REL1
        /// update stored before the click must still be there afterwards.
        /// </summary>
        [Fact]
        public void DeletingARelationKeepsThePendingUpdateOfAnother()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_reldelupd", "ManufacturingOrder", "ManufacturingRelations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Quantity"") VALUES (501, 501, 'REL-P', 10), (502, 502, 'REL-B', 20), (503, 503, 'REL-C', 30)");
            rs.DoQuery(@"INSERT INTO ""@DORBEFEN_OMAR"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Quantity"", ""U_ParentDocEntry"", ""U_ParentLineNum"", ""U_ChildDocEntry"", ""U_ChildLineNum"", ""U_ChildType"")
                VALUES ('REL1', 'REL1', 'REL-B', 4, 501, 1, 502, 0, 'HR'), ('REL2', 'REL2', 'REL-C', 6, 501, 2, 503, 0, 'HR')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OMAR").LoadForm();
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.DocEntry = 501;
            FormDataHolder.SetResource(form.UniqueID, "parentMor", order);
            Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationsForm")
                .GetMethod("LoadRelations").Invoke(null, new object[] { form });
            form.Mode = Gui.BoFormMode.fm_OK_MODE;
            // REL-B's quantity was changed to 5 and waits for the save.
            var model = new ManufacturingAdvancedRelationsModel();
            // Updates are keyed by Code and hold the new quantity: 5 here, against REL1's stored
            // 4.
            model.relationsToBeUpdated["REL1"] = 5;
            // Stored before the click under MOR501, the same key the delete writes to.
            FormDataHolder.SetResource("MOR501", "relationModel", model);

            // The user deletes the second row (REL-C).
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "rclick", new[] { form.UniqueID, "DataGrid", "ItemCode", "1" }.ToList() });
            run.Invoke(null, new object[] { application, "menu", new[] { "MorRelDel|" + form.UniqueID + "|1" }.ToList() });
            try
            {
                var pending = (ManufacturingAdvancedRelationsModel)FormDataHolder.GetResource("MOR501", "relationModel");
                Assert.Equal(new[] { "REL2" }, pending.relationsToBeDeleted.ToArray());
                // A model made afresh by the delete would have no update keys here.
                Assert.Equal(new[] { "REL1" }, pending.relationsToBeUpdated.Keys.ToArray());
            }
            finally
            {
                FormDataHolder.Clear("MOR501");
                form.Close();
            }
        }
    }
}
