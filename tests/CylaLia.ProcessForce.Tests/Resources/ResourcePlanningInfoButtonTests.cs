using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// The resource screen (menu DORBEFEN_12): a resource added with its type, issue method and run rate picked in their
    /// combos, then given a planning information line on the screen its planning information button opens, is saved with
    /// them and the line.
    /// </summary>
    public class ResourcePlanningInfoButtonTests
    {
        [Fact]
        public void APlanningInformationLineSetFromTheResourceIsSavedWithItsPickedTypeAndRate()
        {
            Company company = FreshDatabase.Make("sbo_test_md_rsc_planinfo", "Resources", "Calendars.ResourceCalendar", "ResourcesAccounting");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_12");
            user.Do("menu", "1282");
            user.Do("set", form, "rscCodBox", "SAW");
            user.Do("set", form, "RscTpCbx", "T");
            user.Do("set", form, "IssMtCbx", "B");
            user.Do("set", form, "rscRuRBox", "MPP");
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "rscCodBox", "SAW");
            user.Do("press", form, "1");
            user.Do("press", form, "RscInfBtn");
            string info = user.Form("DORBEFEN_RscPlParam").UniqueID;
            user.Do("set", info, "typCbx1", "OMOR");
            user.Do("set", info, "fld1Cbx", "U_ItemCode");
            user.Do("press", info, "1");
            user.Do("press", form, "1");

            Assert.Equal("T B MPP @OMOR.U_ItemCode", ClientUser.Rows(company,
                "SELECT \"U_RscType\", \"U_IssueMthd\", \"U_RunRate\", \"U_Info1\" FROM \"@DORBEFEN_ORSC\""));
            user.Form("DORBEFEN_RscPlParam").Close();
            user.Form("DORBEFEN_Resource").Close();
        }
    }
}
