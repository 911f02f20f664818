// The client's bin location content list report: when it is opened through its selection criteria
// screen with that screen hidden (FormOpener.HideSelection), the selection screen stays out of sight
// and the report that follows comes without its "back to selection" button.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class BinLocationReportOpenedHiddenTests
    {
        private const string SelectionXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"BLS1\" FormType=\"1470000169\" title=\"Bin Location Content List - Selection Criteria\">" +
            "<items><action type=\"add\">" +
            "<item uid=\"1\" type=\"4\" left=\"5\" top=\"100\" width=\"65\" height=\"19\"><specific caption=\"OK\"/></item>" +
            "</action></items></form></action></forms></Application>";

        private const string ReportXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"BLR1\" FormType=\"1470000164\" title=\"Bin Location Content List\">" +
            "<items><action type=\"add\">" +
            "<item uid=\"1470000007\" type=\"4\" left=\"5\" top=\"100\" width=\"65\" height=\"19\"><specific caption=\"Back\"/></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void TheSelectionOpenedHiddenStaysHiddenAndTheReportComesWithoutItsBackButton()
        {
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            FormOpener.HideSelection = true;
            string xml = SelectionXml;
            application.LoadBatchActions(ref xml);
            Form selection = application.Forms.Item("BLS1");
            Assert.False(selection.Visible);
            Assert.False(FormOpener.HideSelection);

            xml = ReportXml;
            application.LoadBatchActions(ref xml);
            Assert.False(application.Forms.Item("BLR1").Items.Item("1470000007").Visible);
        }
    }
}
