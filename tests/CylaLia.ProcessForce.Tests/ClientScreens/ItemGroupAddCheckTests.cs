// The client's item groups screen (form type 63, opened from the client's menu): adding a group whose batch template is its own
// (not inherited) is refused while that template is empty, and goes on once it is filled.
using CylaLia.ProcessForce.Tests.API;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemGroupAddCheckTests
    {
        [Fact]
        public void AnOwnBatchTemplateMustBeFilledToAddTheGroup()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_igadd", new[] { "OITB" });
            var user = new ClientUser();
            Application application = user.Application;
            user.Do("menu", "11264");
            Form form = user.Form("63");
            int addsDone = 0;
            application.FormDataEvent += (ref BusinessObjectInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction && info.FormUID == form.UniqueID) addsDone++;
            };
            DBDataSource oitb = form.DataSources.DBDataSources.Item("OITB");
            oitb.SetValue("ItmsGrpNam", 0, "Raw");
            oitb.SetValue("U_Inherit", 0, "Y");
            oitb.SetValue("U_InheritSerial", 0, "Y");
            oitb.SetValue("U_InhCstTpFromGenSet", 0, "Y");
            oitb.SetValue("U_InheritBatch", 0, "N");

            user.Do("press", form.UniqueID, "1");
            Assert.Equal(0, addsDone);

            oitb.SetValue("U_BtchTmpl", 0, "BT1");
            user.Do("press", form.UniqueID, "1");
            Assert.Equal(1, addsDone);
        }
    }
}
