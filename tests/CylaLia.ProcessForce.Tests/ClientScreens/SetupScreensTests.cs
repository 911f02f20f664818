// The client's setup screens the add-on serves, opened from the stand-in client's menu: the OK of Company Details
// builds the add-on's menus again; a right click on a project of Projects - Setup remembers its row for the check of
// the project's removal; Remove asks the client's own question, whose Yes the add-on refuses for a project a bill of
// materials uses (the install's DORBEFEN_ProjectInBOM) and lets remove another, and so for a distribution rule found on
// Distribution Rules (DORBEFEN_DistributionRuleInBOM); the add-on's Departments entry opens
// Departments - Setup over a hidden Employee Master Data (through its "Define New" department), which closes with it.
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.Actions;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class SetupScreensTests
    {
        [Fact]
        public void CompanyDetailsOkBuildsTheAddOnsMenusAgain()
        {
            FreshDatabase.Make("sbo_test_clientscreens_cmpdet");
            var user = new ClientUser();
            Assert.False(user.Application.Menus.Exists("DORBEFEN_MENU"));

            user.Do("menu", "COMPANY_DETAILS");
            user.Do("press", "136", "1");

            Assert.True(user.Application.Menus.Exists("DORBEFEN_MENU"));
        }

        [Fact]
        public void ARightClickOnAProjectRemembersItsRow()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_prj");
            ClientUser.Rows(company, "INSERT INTO \"OPRJ\" (\"PrjCode\", \"PrjName\") VALUES ('P1', 'One'), ('P2', 'Two')");
            var user = new ClientUser();

            user.Do("menu", "PROJECTS");
            user.Do("rclick", "711", "3", "PrjCode", "2");

            Assert.Equal(2, FormDataHolder.GetResource("711", "RowClicked"));
            company.Disconnect();
        }

        [Fact]
        public void AProjectABillOfMaterialsUsesStays()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_prjrm");
            new CreateBomUseFunctions().Run();
            ClientUser.Rows(company, "INSERT INTO \"OPRJ\" (\"PrjCode\", \"PrjName\") VALUES ('P1', 'One'), ('P2', 'Two')");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Project\") VALUES ('B1', 'B1', 'A1', 'P1')");
            var user = new ClientUser();

            user.Do("menu", "PROJECTS");
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("rclick", "711", "3", "PrjCode", row);
                user.Do("menu", "1283");
                user.Do("press", "0", "1");
            }

            Assert.Equal("P1", ClientUser.Rows(company, "SELECT \"PrjCode\" FROM \"OPRJ\""));
            company.Disconnect();
        }

        [Fact]
        public void ADistributionRuleABillOfMaterialsUsesStays()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_ocrrm");
            new CreateBomUseFunctions().Run();
            ClientUser.Rows(company, "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\") VALUES ('R1', 'One'), ('R2', 'Two')");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_OcrCode\") VALUES ('B1', 1, 'A1', 'R1')");
            var user = new ClientUser();

            foreach (string rule in new[] { "R1", "R2" })
            {
                user.Do("menu", "DISTRIBUTION_RULES");
                user.Do("set", "811", "5", rule);
                user.Do("press", "811", "1");
                user.Do("menu", "1283");
                user.Do("press", "0", "1");
            }

            Assert.Equal("R1", ClientUser.Rows(company, "SELECT \"OcrCode\" FROM \"OOCR\""));
            company.Disconnect();
        }

        [Fact]
        public void TheDepartmentsEntryOpensTheSetupOverAHiddenEmployeeFormThatClosesWithIt()
        {
            FreshDatabase.Make("sbo_test_clientscreens_dept");
            var user = new ClientUser();
            new MenuManager("UI/Menu/menu.xml", user.Application, "DORBEFEN_MENU");

            user.Do("menu", "DORBEFEN_Departments");
            Gui.Form employee = user.Form("60100");
            Assert.False(employee.Visible);
            user.Do("press", "942", "2");

            Assert.NotEqual(employee.UniqueID, user.Form("60100")?.UniqueID);
            user.Application.Menus.RemoveEx("DORBEFEN_MENU");
        }
    }
}
