using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The complaint screen (menu DORBEFEN_CPL): remarks typed on the opening and closing remarks dialog its right-click
    /// menu opens are written back to the complaint, saved with its update and shown when the dialog opens again.
    /// </summary>
    public class ComplaintOpeningClosingRemarksTests
    {
        [Fact]
        public void RemarksTypedOnTheDialogAreSavedWithTheComplaintAndShownAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_cpl_remarks_write", "QualityControl.Complaint");
            var user = new ClientUser();
            string complaint = user.Open("DORBEFEN_CPL");
            user.Do("press", complaint, "1");
            user.Do("menu", "1281");
            user.Do("set", complaint, "SeriesTbx", "1");
            user.Do("press", complaint, "1");
            user.Do("rclick", complaint, "QcTestTbx");
            user.Do("menu", "DORBEFEN_OpClRemarks");
            string remarks = user.Form("DORBEFEN_OpClRemarks").UniqueID;
            user.Do("set", remarks, "OpnRemTbx", "Customer called");
            user.Do("set", remarks, "ClsRemTbx", "Credit note sent");
            user.Do("press", remarks, "18");
            user.Do("press", complaint, "1");

            Assert.Equal("Customer called Credit note sent", ClientUser.Rows(company, "SELECT \"U_Header\", \"U_Footer\" FROM \"@DORBEFEN_OCPL\""));
            user.Do("rclick", complaint, "QcTestTbx");
            user.Do("menu", "DORBEFEN_OpClRemarks");
            Gui.Form shown = user.Form("DORBEFEN_OpClRemarks");
            Assert.Equal("Customer called", ((Gui.EditText)shown.Items.Item("OpnRemTbx").Specific).Value);
            shown.Close();
            user.Form("DORBEFEN_Complaint").Close();
        }
    }
}
