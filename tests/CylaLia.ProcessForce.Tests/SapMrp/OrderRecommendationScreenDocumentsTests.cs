using System.Linq;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    /// <summary>
    /// The order recommendation screen as the MRP selection criteria (menu DORBEFEN_MrpSelCrit) open it: OK with the
    /// scenario's two purchase recommendations ticked makes a purchase order (its lines write the install's revision
    /// fields) in the series its purchase order combo shows, and the created documents screen lists it; a document that cannot be made,
    /// as one without a vendor, shows its reason, and the others are made. Opened from the client's menu (5942) instead, also after the MRP wizard closed, it lists the recommendations the
    /// client's screen holds (ORCM), and a ticked one becomes a purchase order line of its quantity and due date.
    /// </summary>
    public class OrderRecommendationScreenDocumentsTests
    {
        [Fact]
        public void TickedPurchaseRecommendationsBecomeAPurchaseOrderListedAsCreated()
        {
            // The install's line fields of the client's document rows (RDR1), which a purchase order line has too.
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_screen_create", new[] { "RDR1" }, "MRP.MRPOrderRecomendation", "Scenario", "ItemDetails", "Configuration", "OrderRecommendation");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('RM1', 'Flour'), ('RM2', 'Sugar');" +
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V1', 'Mill', 'S');" +
                "INSERT INTO \"@DORBEFEN_OSCE\" (\"Code\", \"Name\", \"U_StartDate\", \"U_EndDate\") VALUES ('SC1', 'Scenario 1', '2026-01-01', '2026-03-31');" +
                "INSERT INTO \"@DORBEFEN_OMRC\" (\"Code\", \"Name\", \"U_ScenarioCode\", \"U_DocumentType\", \"U_ItemCode\", \"U_CardCode\", \"U_DueDate\", \"U_WhsCode\", \"U_InvntQty\", \"U_OpenInvntQty\", \"U_Opened\") VALUES " +
                "('1', '1', 'SC1', '22', 'RM1', 'V1', '2026-02-01', '01', 10, 0, 'P'), ('2', '2', 'SC1', '22', 'RM2', 'V1', '2026-02-02', '01', 5, 0, 'P')");
            var user = new ClientUser();
            string criteria = user.Open("DORBEFEN_MrpSelCrit");
            user.Do("set", criteria, "ScenCmb", "SC1");
            user.Do("press", criteria, "1");
            string recommendations = user.Form("DORBEFEN_OrdRec").UniqueID;
            string series = ((Gui.ComboBox)user.Form("DORBEFEN_OrdRec").Items.Item("PurOrSrCmb").Specific).Selected.Value;
            user.Do("cell", recommendations, "3", "2", "1", "Y");
            user.Do("cell", recommendations, "3", "2", "2", "Y");
            user.Do("answer", "1");
            user.Do("press", recommendations, "1");

            Assert.Equal("V1 " + series + " RM1 10 | V1 " + series + " RM2 5", ClientUser.Rows(company,
                "SELECT T0.\"CardCode\", T0.\"Series\", T1.\"ItemCode\", CAST(T1.\"Quantity\" AS INT) FROM \"OPOR\" T0 " +
                "INNER JOIN \"POR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" ORDER BY T1.\"ItemCode\""));
            Gui.Form created = user.Form("DORBEFEN_CrOrders");
            Assert.Equal(1, ((Gui.Matrix)created.Items.Item("DataMtx").Specific).RowCount);
            created.Close();
            user.Form("DORBEFEN_MrpSelCrt").Close();
        }

        [Fact]
        public void ADocumentThatCannotBeMadeShowsItsReasonAndTheOthersAreMade()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_screen_error", new[] { "RDR1" }, "MRP.MRPOrderRecomendation", "Scenario", "ItemDetails", "Configuration", "OrderRecommendation");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('RM1', 'Flour'), ('RM2', 'Sugar');" +
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V1', 'Mill', 'S');" +
                "INSERT INTO \"@DORBEFEN_OSCE\" (\"Code\", \"Name\", \"U_StartDate\", \"U_EndDate\") VALUES ('SC1', 'Scenario 1', '2026-01-01', '2026-03-31');" +
                "INSERT INTO \"@DORBEFEN_OMRC\" (\"Code\", \"Name\", \"U_ScenarioCode\", \"U_DocumentType\", \"U_ItemCode\", \"U_CardCode\", \"U_DueDate\", \"U_WhsCode\", \"U_InvntQty\", \"U_OpenInvntQty\", \"U_Opened\") VALUES " +
                "('1', '1', 'SC1', '22', 'RM1', 'V1', '2026-02-01', '01', 10, 0, 'P'), ('2', '2', 'SC1', '22', 'RM2', '', '2026-02-01', '01', 5, 0, 'P')");
            var user = new ClientUser();
            string criteria = user.Open("DORBEFEN_MrpSelCrit");
            user.Do("set", criteria, "ScenCmb", "SC1");
            user.Do("press", criteria, "1");
            string recommendations = user.Form("DORBEFEN_OrdRec").UniqueID;
            user.Do("cell", recommendations, "3", "2", "1", "Y");
            user.Do("cell", recommendations, "3", "2", "2", "Y");
            user.Do("answer", "1");
            user.Do("press", recommendations, "1");

            // The recommendation without a vendor makes no purchase order: the errors screen gives the reason.
            Assert.Equal("V1 RM1", ClientUser.Rows(company, "SELECT T0.\"CardCode\", T1.\"ItemCode\" FROM \"OPOR\" T0 INNER JOIN \"POR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\""));
            Gui.Form errors = user.Form("DORBEFEN_OrdRcmErr");
            Assert.Contains("CardCode", ((Gui.EditText)errors.Items.Item("Errors").Specific).Value);
            errors.Close();
            user.Form("DORBEFEN_CrOrders").Close();
            user.Form("DORBEFEN_OrdRec").Close();
            user.Form("DORBEFEN_MrpSelCrt").Close();
        }

        [Fact]
        public void TheClientsOrderRecommendationListsTheRecommendationsOfOrcmAndOrdersThem()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_screen_orcm", new[] { "OITM", "RDR1" }, "MRP.MRPOrderRecomendation", "ItemDetails", "Configuration", "OrderRecommendation", "PreferredVendors");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('RM1', 'Flour'), ('FG1', 'Bread');" +
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V1', 'Mill', 'S');" +
                "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_MrpCoProdItemCode\" = 'FG1';" +
                "INSERT INTO \"ORCM\" (\"DocEntry\", \"ItemCode\", \"Quantity\", \"DueDate\", \"Warehouse\", \"OrderType\", \"ObjAbs\") VALUES " +
                "(1, 'RM1', 10, '2026-02-01', '01', 'P', 1), (2, 'FG1', 5, '2026-02-02', '01', 'W', 1)");
            var user = new ClientUser();

            // The MRP wizard opened and closed leaves the client's own menu entry.
            user.Do("menu", "MRP_WIZARD");
            user.Do("press", "65200", "2");
            user.Do("menu", "5942");

            Gui.Form recommendations = user.Form("DORBEFEN_OrdRec");
            Gui.DataTable rows = recommendations.DataSources.DataTables.Item("OrdRecDT");
            Assert.Equal(2, ((Gui.Matrix)recommendations.Items.Item("3").Specific).RowCount);
            Assert.Equal(new[] { "RM1 P", "FG1 W" }, new[] { 0, 1 }.Select(row => rows.GetValue("7", row) + " " + rows.GetValue("8", row)));
            user.Do("cell", recommendations.UniqueID, "3", "2", "1", "Y");
            user.Do("answer", "1");
            user.Do("choose", recommendations.UniqueID, "3", "12", "1", "V1");
            user.Do("answer", "1");
            user.Do("press", recommendations.UniqueID, "1");

            // The item's purchase unit holds one item and the due date is the recommendation's.
            Assert.Equal("V1 RM1 10 20260201", ClientUser.Rows(company, "SELECT T0.\"CardCode\", T1.\"ItemCode\", CAST(T1.\"Quantity\" AS INT), TO_CHAR(T1.\"ShipDate\", 'YYYYMMDD') " +
                "FROM \"OPOR\" T0 INNER JOIN \"POR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\""));
            user.Form("DORBEFEN_CrOrders").Close();
        }
    }
}
