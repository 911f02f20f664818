// The client's item master data screen (form type 150, opened from the client's menu): its data handler gives an item
// duplicated from another (Data > Duplicate) a copy of its source's item details and, before an update, puts the
// item's preferred vendor among its existing preferred vendors as their default; an item's planning changes go to its
// own item details only.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Each test builds its own database with the add-on's user fields on items, item groups and
    /// item warehouse lines. It seeds rows with raw SQL, drives form 150 through ClientUser.Do
    /// steps, and reads the add-on's tables back with ClientUser.Rows. The expected strings have a
    /// row's columns separated by spaces and the rows joined by " | ". Because the outcome is
    /// judged from stored rows, the data handler's writes are checked and not the form's fields.
    /// </summary>
    public class ItemMasterDataSaveTests
    {
        /// <summary>
        /// This is shared so all three tests get the same user-field tables and add-on objects.
        /// Each test passes its own database name, so no test sees another's rows.
        /// </summary>
        private static Company Make(string database) => FreshDatabase.MakeWithUserFields(database, new[] { "OITM", "OITB", "OITW" }, "ItemDetails", "Configuration", "PreferredVendors", "BillOfMaterials");

        [Fact]
        public void ADuplicatedItemGetsACopyOfItsSourcesItemDetails()
        {
            Company company = Make("sbo_test_clientscreens_imdcopy");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"EvalSystem\") VALUES ('SRC', 'A'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Remarks\") VALUES ('SRC', 'SRC', 'SRC', 'Kept'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\") VALUES ('SRC', 1, 'R7', 'Seventh', 'ACT')");
            var user = new ClientUser();

            user.Do("menu", "3073");
            // Typing SRC in item 5 and pressing button 1 brings up the existing item SRC, so the
            // duplicate below has a source to copy from.
            user.Do("set", "150", "5", "SRC");
            user.Do("press", "150", "1");
            user.Do("menu", "1287");
            // The duplicate keeps SRC's values but needs a code of its own. Pressing 1 after
            // typing COPY adds it, and that add is where the handler copies SRC's item details.
            user.Do("set", "150", "5", "COPY");
            user.Do("press", "150", "1");

            // ORDER BY 1 sorts by item code, so COPY comes first. Its row carries SRC's remark
            // "Kept" and revision R7 "Seventh". That shows the header and the line were both
            // copied, while SRC's own rows are left as they were.
            Assert.Equal("COPY Kept R7 Seventh | SRC Kept R7 Seventh", ClientUser.Rows(company,
                "SELECT T0.\"U_ItemCode\", T0.\"U_Remarks\", T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" ORDER BY 1"));
            company.Disconnect();
        }

        [Fact]
        public void AnUpdatedItemsPreferredVendorJoinsItsPreferredVendorsAsDefault()
        {
            Company company = Make("sbo_test_clientscreens_imdvendor");
            // JAM starts with preferred-vendor record P1, holding V1 as its default at 100. V2 is
            // added as a business partner of card type S so it can be set on the item.
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('JAM'); INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('V2', 'S'); " +
                "INSERT INTO \"@DORBEFEN_OPVR\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('P1', 'P1', 'JAM'); " +
                "INSERT INTO \"@DORBEFEN_PVR1\" (\"Code\", \"LineId\", \"U_VendorCode\", \"U_IsDefault\", \"U_Percentage\") VALUES ('P1', 1, 'V1', 'Y', 100)");
            var user = new ClientUser();

            user.Do("menu", "3073");
            user.Do("set", "150", "5", "JAM");
            user.Do("press", "150", "1");
            user.Do("set", "150", "16", "V2");
            user.Do("press", "150", "1");

            Assert.Equal("V1 N 100 | V2 Y 0", ClientUser.Rows(company, "SELECT \"U_VendorCode\", \"U_IsDefault\", CAST(\"U_Percentage\" AS integer) FROM \"@DORBEFEN_PVR1\" ORDER BY \"LineId\""));
            company.Disconnect();
        }

        [Fact]
        public void AnItemFoundAfterAnAddKeepsItsPlanningValuesOnUpdate()
        {
            Company company = Make("sbo_test_clientscreens_imdplan");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"PrcrmntMtd\") VALUES ('JAM', 'B'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('JAM', 'JAM', 'JAM'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_ProcurementMethod\") VALUES ('JAM', 1, 'R1', 'B')");
            var user = new ClientUser();

            // An item added with the procurement method Make, then the other item found and updated.
            user.Do("menu", "3073");
            // Menu 1282 puts the screen in add mode, so BREAD is saved as a new item with
            // procurement method M set in item 49.
            user.Do("menu", "1282");
            user.Do("set", "150", "5", "BREAD");
            user.Do("set", "150", "49", "M");
            user.Do("press", "150", "1");
            // Menu 1281 switches to find mode. JAM is then found and updated only by its name in
            // item 7, and its procurement method is never touched.
            user.Do("menu", "1281");
            user.Do("set", "150", "5", "JAM");
            user.Do("press", "150", "1");
            user.Do("set", "150", "7", "Jam");
            user.Do("press", "150", "1");

            // BREAD's details line gets M and JAM's keeps its seeded B, so the Make value from the
            // earlier add does not carry over into the found item's details.
            Assert.Equal("BREAD M | JAM B", ClientUser.Rows(company, "SELECT T0.\"U_ItemCode\", T1.\"U_ProcurementMethod\" FROM \"@DORBEFEN_OIDT\" T0 JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" ORDER BY 1"));
            company.Disconnect();
        }
    }
}
