using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The down time screen (menu DORBEFEN_DownTime) behind the licence check: the employee picked as technician or
    /// reporter is the down time's, and its name box shows the employee's name, as the screen's list handler writes it.
    /// </summary>
    public class DownTimeEmployeePickTests
    {
        [Fact]
        public void APickedEmployeesNameShowsBesideTheIdTheDownTimeKeeps()
        {
            var company = FreshDatabase.Make("sbo_test_plantmaintenance_downtime_employee", "DownTime", "DownTimeReason");
            ClientUser.Rows(company, "INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (7, 'Anna', 'Berg'), (8, 'Carl', 'Dahl')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_DownTime");

            user.Do("choose", form, "techBox", "7");
            user.Do("choose", form, "repBox", "8");

            Gui.Form screen = user.Application.Forms.Item(form);
            string Box(string item) => ((Gui.EditText)screen.Items.Item(item).Specific).Value;
            Assert.Equal("Anna Berg 7 Carl Dahl 8", string.Join(" ", Box("techBox"), Box("techIdBox"), Box("repBox"), Box("repIdBox")));
        }
    }
}
