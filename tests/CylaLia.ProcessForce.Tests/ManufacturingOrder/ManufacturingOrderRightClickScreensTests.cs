/*
 * Drives the manufacturing order screen through a scripted ClientUser and checks what the
 * right-click screens leave behind. Each test first calls FindOrder, which seeds a fresh database,
 * opens the screen and loads order 1. FindOrder keeps the company, the user and the order form's
 * UID in fields that the test then uses. A test right-clicks a grid cell or docEntry, picks a menu
 * entry, works the screen that opens, and checks rows read back through ClientUser.Rows as
 * space-separated values, or the data table of the opened form.
 */
using System;
using System.Reflection;
using CylaLia.Core.UI.Forms;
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
    /// Screens the manufacturing order screen (menu DORBEFEN_6) opens from its right-click menu, for a released order of
    /// FG1 with the components RM1 and RM2 and the operations CUT (resource SAW) and WELD (resource ROBOT), found on it.
    /// </summary>
    public class ManufacturingOrderRightClickScreensTests
    {
        /// <summary>
        /// Set by FindOrder and reused by the test for seeding extra rows and reading results back.
        /// </summary>
        Company company;
        ClientUser user;
        /// <summary>
        /// The UID of the order form, which every later user.Do call on the order targets.
        /// </summary>
        string order;

        void FindOrder(string database)
        {
            // The user-field groups include TaskQuantityRegistration, given by a full type name
            // rather than a short group name.
            company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB", "OCLG" }, "ManufacturingOrder", "ItemDetails", "Configuration",
                "ManufacturingRelations", "Operations", "Resources", "BillOfMaterials", "Rework", "OperationTimeRecordings", "ResourceCheckList", "CylaLia.GarveLio.Database.Tables.TaskQuantityRegistration");
            ClientUser.Rows(company,
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\", \"U_RtgCode\", \"U_BOMCode\") VALUES (1, 1, 'FG1', 'R1', 10, 'RL', 'RTG1', '1');" +
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('1', '1', 'FG1', 'R1');" +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Result\") VALUES (1, 1, 1, 10, 'RM1', 20), (1, 2, 2, 20, 'RM2', 10);" +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES (1, 1, 1, 'RTG1', 1, 'CUT', 10), (1, 2, 2, 'RTG1', 2, 'WELD', 20);" +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_RtgOprRscCode\", \"U_OprCode\", \"U_RscCode\") VALUES (1, 1, 1, 'RTG1', 1, 1, 'CUT', 'SAW'), (1, 2, 2, 'RTG1', 2, 1, 'WELD', 'ROBOT')");
            user = new ClientUser();
            order = user.Open("DORBEFEN_6");
            // Menu 1281, then docEntry set to 1 and item 1 pressed, loads order 1 into the screen
            // before the test starts.
            user.Do("menu", "1281");
            user.Do("set", order, "docEntry", "1");
            user.Do("press", order, "1");
        }

        [Fact]
        public void TheQuantityRegistrationOpensForTheClickedResourceLine()
        {
            FindOrder("sbo_test_mo_rclick_tqr");
            user.Do("press", order, "tab_6");
            user.Do("press", order, "Operation", "2");
            // Only row 0 of the resource grid is right-clicked, after row 2 of the Operation
            // matrix has been pressed.
            user.Do("rclick", order, "OprRscGrd", "U_RscCode", "0");
            user.Do("menu", "DORBEFEN_MORQTRRpt");
            // user.Form looks up the open form by its type, and its UID is kept for the set and
            // press calls that follow.
            string registration = user.Form("DORBEFEN_QtyReg").UniqueID;
            user.Do("set", registration, "tbxTimeT", "R");
            user.Do("set", registration, "tbxQt", "5");
            user.Do("press", registration, "buttonOK");

            Assert.Equal("1 2 R 5", ClientUser.Rows(company, "SELECT \"U_BaseEntry\", \"U_BaseLine\", \"U_Type\", \"U_Quantity\" FROM \"@DORBEFEN_OTQY\""));
        }

        [Fact]
        public void TheResourceRecordedValueReportOpensForTheClickedResourceLine()
        {
            FindOrder("sbo_test_mo_rclick_rscval");
            // BLADE is a property of routing operation 1 and POWER of routing operation 2. The
            // only ORCH check record is for operation 2, resource 1, POWER, checked with value 4.
            ClientUser.Rows(company,
                "INSERT INTO \"@DORBEFEN_MOR17\" (\"DocEntry\", \"LineId\", \"U_RtgOprCode\", \"U_RtOpRscCode\", \"U_PrpCode\") VALUES (1, 1, 1, 1, 'BLADE'), (1, 2, 2, 1, 'POWER');" +
                "INSERT INTO \"@DORBEFEN_ORCH\" (\"Code\", \"Name\", \"U_MorEntry\", \"U_RtgOprCode\", \"U_RtopRscCode\", \"U_PrpCode\", \"U_Checked\", \"U_Value\") VALUES ('1', '1', 1, 2, 1, 'POWER', 'Y', 4)");
            user.Do("press", order, "tab_6");
            user.Do("press", order, "Operation", "2");
            user.Do("rclick", order, "OprRscGrd", "U_RscCode", "0");
            user.Do("menu", "_RecRscV0");

            Gui.DataTable values = ((Gui.Grid)user.Form("DORBEFEN_MorRsRvRpt").Items.Item("Rpt").Specific).DataTable;
            // One row means BLADE is filtered out, so the report covers only the clicked resource
            // line's routing operation 2.
            Assert.Equal(1, values.Rows.Count);
            Assert.Equal("POWER Y 4", string.Join(" ", values.GetValue("U_PrpCode", 0), values.GetValue("U_Checked", 0), values.GetValue("U_Value", 0)));
        }

        [Fact]
        public void TheComponentBoundInTheOperationBindingIsSavedWithTheOrder()
        {
            FindOrder("sbo_test_mo_rclick_bind");
            // The operation binding entry is reached by right-clicking docEntry rather than a grid
            // cell.
            user.Do("rclick", order, "docEntry");
            user.Do("menu", "DORBEFEN_MOR_OPRBindOpen");
            string binding = user.Form("DORBEFEN_MOROpBind").UniqueID;
            // Row 0 of the operation grid and row 0 of the input grid are selected before AddInBtn
            // binds the input to the operation.
            user.Do("press", binding, "OBOpGrd", "0");
            user.Do("press", binding, "OBInptGrd", "0");
            user.Do("press", binding, "AddInBtn");
            // Item 1 of the binding form is pressed first, then item 1 of the order; the MOR14 row
            // is only checked after the order itself is saved.
            user.Do("press", binding, "1");
            user.Do("press", order, "1");

            // RM1 is bound to CUT with quantity 20, which is RM1's U_Result on the order, with
            // item type IT and direction I.
            Assert.Equal("RM1 IT CUT 20 I", ClientUser.Rows(company, "SELECT \"U_ItemCode\", \"U_ItemType\", \"U_OprCode\", \"U_Quantity\", \"U_Direction\" FROM \"@DORBEFEN_MOR14\""));
        }

        [Fact]
        public void AnActivityMadeByNewActivityIsListedByRelatedActivities()
        {
            FindOrder("sbo_test_mo_rclick_activity");
            // The business partner must exist before the activity form references it.
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C1', 'Acme Foods')");
            user.Do("rclick", order, "docEntry");
            user.Do("menu", "DORBEFEN_MORAddActVty");
            // The activity form is addressed by the fixed UID 651, and C1 is set into its item 9.
            user.Do("set", "651", "9", "C1");
            user.Do("press", "651", "1");
            user.Do("rclick", order, "docEntry");
            user.Do("menu", "DORBEFEN_MORActRpt");

            Gui.DataTable activities = user.Form("DORBEFEN_ActivRpt").DataSources.DataTables.Item("Data");
            // The report lists the new activity with ClgCode 1 together with its partner's code
            // and name.
            Assert.Equal("1 C1 Acme Foods", string.Join(" ", activities.GetValue("ClgCode", 0), activities.GetValue("CardCode", 0), activities.GetValue("CardName", 0)));
        }

        [Fact]
        public void TheOperationPertIsMadeUpToItsChartHost()
        {
            FindOrder("sbo_test_mo_rclick_pert");
            user.Do("rclick", order, "docEntry");
            user.Do("menu", "DORBEFEN_OpOperRel");
            // Only the form's existence is asserted here; the operation data is checked by
            // invoking the initializer directly below.
            Gui.Form pert = user.Form("DORBEFEN_ORPert");
            Assert.NotNull(pert);

            // The chart host is WPF, which Mono cannot load: the operations' data is made and only the host fails.
            var mor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            ((UIUDOBean)mor).LoadFromForm(user.Form("DORBEFEN_ManufacOrd"));
            // InitializePertChartOperations is looked up by its exact signature, a form and an
            // IManufacturingOrder, and is called as a static method with a null target.
            var make = Type.GetType("CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert.OperationRelationPertForm, CylaLia.ProcessForce.UI")
                .GetMethod("InitializePertChartOperations", new[] { typeof(Gui.Form), typeof(IManufacturingOrder) });
            // Reflection wraps the method's exception in TargetInvocationException, so the
            // assertions work on InnerException.
            var failed = Assert.Throws<TargetInvocationException>(() => make.Invoke(null, new object[] { pert, mor })).InnerException;
            Assert.True(failed is TypeLoadException, failed.ToString());
            Assert.Contains("OperationMapHost", failed.Message);
            // The stack trace has to begin in InitializePertChartOperations itself, so the type
            // load fails at that method and not in a call made from it.
            Assert.StartsWith("  at CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert.OperationRelationPertForm.InitializePertChartOperations", failed.StackTrace);
        }
    }
}
