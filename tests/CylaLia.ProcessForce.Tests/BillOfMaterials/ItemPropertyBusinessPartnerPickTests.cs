/*
 * Drives the business partner relations screen through ClientUser, which opens a screen from an ID
 * and returns its UniqueID, replays user commands (set, rclick, menu, choose, press) on forms and
 * runs SQL through Rows. Each test makes its own database with the ItemProperty setup and seeds
 * partners in OCRD; the second also seeds a saved property PR1. The relations screen is fetched by
 * type through user.Form after it opens, and the saved lines in @DORBEFEN_IPR2 are compared as
 * text, rows joined by ' | ' and columns by a space, as the expected values show.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The business partner relations screen opened from an item property's right-click: partners picked in the
    /// grid's partner list on one row and then on the next show with their names and are added with the property;
    /// a found property without relations opens with one empty row, on which its first partner is picked.
    /// </summary>
    public class ItemPropertyBusinessPartnerPickTests
    {
        [Fact]
        public void PartnersPickedRowByRowShowWithTheirNamesAndAreSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_bom_bppick", "ItemProperty");
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C1', 'Acme Foods'), ('S1', 'Mill Supply')");
            var user = new ClientUser();
            string property = user.Open("DORBEFEN_33");
            user.Do("set", property, "prpCodTbx", "PR1");
            user.Do("set", property, "prpNamTbx", "Colour");
            // The right-click on the name box comes before the relations entry is run, as that
            // entry belongs to the property screen's context menu.
            user.Do("rclick", property, "prpNamTbx");
            user.Do("menu", "DORBEFEN_BusinessPartnerRel|DORBEFEN_ItemDetails|");
            string relations = user.Form("DORBEFEN_BPRel").UniqueID;
            // Right-clicking row 0's card code cell and then running the grid's add entry gives a
            // second row, so partners can be picked on rows 0 and 1.
            user.Do("rclick", relations, "iprBPRel", "U_CardCode", "0");
            user.Do("menu", "DORBEFEN_BPRel|iprBPRel|add");
            user.Do("choose", relations, "iprBPRel", "U_CardCode", "0", "C1");
            // Partners are picked with 'choose', as from the card code list, and the rows are then
            // expected to carry their names.
            user.Do("choose", relations, "iprBPRel", "U_CardCode", "1", "S1");

            Gui.DataTable lines = user.Form("DORBEFEN_BPRel").DataSources.DataTables.Item("BusinessPartnerRels");
            // Both names are joined so one assertion checks both rows: C1 gives Acme Foods and S1
            // gives Mill Supply.
            Assert.Equal("Acme Foods Mill Supply", lines.GetValue("CardName", 0) + " " + lines.GetValue("CardName", 1));
            // The relations screen is confirmed before the property screen, so its lines are back
            // on the property when the property is added.
            user.Do("press", relations, "1");
            user.Do("press", property, "1");
            // Only rows with a card code are read, ordered by line number, so C1 comes before S1.
            Assert.Equal("C1 | S1", ClientUser.Rows(company, "SELECT \"U_CardCode\" FROM \"@DORBEFEN_IPR2\" WHERE \"U_CardCode\" <> '' ORDER BY \"U_LineNum\""));
            company.Disconnect();
        }

        [Fact]
        public void AFoundPropertyWithoutRelationsGetsItsFirstPartnerOnTheRowItOpensWith()
        {
            Company company = FreshDatabase.Make("sbo_test_bom_bpfirst", "ItemProperty");
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C1', 'Acme Foods'); " +
                "INSERT INTO \"@DORBEFEN_OIPR\" (\"Code\", \"Name\", \"U_PrpCode\", \"U_PrpName\") VALUES ('1', '1', 'PR1', 'Colour')");
            var user = new ClientUser();
            string property = user.Open("DORBEFEN_33");
            // The seeded PR1 is brought up by running menu 1281 on the property screen, setting
            // its code and pressing item 1, before its relations are opened.
            user.Do("menu", "1281", property);
            user.Do("set", property, "prpCodTbx", "PR1");
            user.Do("press", property, "1");
            user.Do("rclick", property, "prpNamTbx");
            user.Do("menu", "DORBEFEN_BusinessPartnerRel|DORBEFEN_ItemDetails|");
            string relations = user.Form("DORBEFEN_BPRel").UniqueID;
            // A property with no partner lines still opens the grid with one empty row, so C1 is
            // picked on row 0 without an add-row step.
            Assert.Equal(1, user.Form("DORBEFEN_BPRel").DataSources.DataTables.Item("BusinessPartnerRels").Rows.Count);
            user.Do("choose", relations, "iprBPRel", "U_CardCode", "0", "C1");

            user.Do("press", relations, "1");
            user.Do("press", property, "1");
            // The single saved line has card code C1 and line number 1.
            Assert.Equal("C1 1", ClientUser.Rows(company, "SELECT \"U_CardCode\", \"U_LineNum\" FROM \"@DORBEFEN_IPR2\" WHERE \"U_CardCode\" <> ''"));
            company.Disconnect();
        }
    }
}
