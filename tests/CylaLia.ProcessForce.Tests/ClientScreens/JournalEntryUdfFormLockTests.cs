// The side form of the client's journal entry screen that shows its user-defined fields (form type -392):
// when it becomes active, the add-on locks the fields its cost accounting fills (transaction type, base references).
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Connects to the UI API directly rather than through ClientUser, points the add-on's
    /// ConnectionHolder at that application and registers the add-on's event handlers. Only then is
    /// a side form of type -392 built from XML, so its becoming active reaches those handlers. The
    /// test then reads the Enabled state of four edit fields.
    /// </summary>
    public class JournalEntryUdfFormLockTests
    {
        /// <summary>
        /// Item type 16 is an edit text. U_IsCA is included as a field the add-on leaves alone, so
        /// the test can tell a targeted lock from a form locked as a whole.
        /// </summary>
        private const string UdfFormXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"JEUDFs17je\" FormType=\"-392\" title=\"Journal Entry - User-Defined Fields\" mode=\"1\">" +
            "<items><action type=\"add\">" +
            "<item uid=\"U_TransType\" type=\"16\" left=\"5\" top=\"5\" width=\"100\" height=\"14\"/>" +
            "<item uid=\"U_BaseRef\" type=\"16\" left=\"5\" top=\"25\" width=\"100\" height=\"14\"/>" +
            "<item uid=\"U_BaseJERef\" type=\"16\" left=\"5\" top=\"45\" width=\"100\" height=\"14\"/>" +
            "<item uid=\"U_IsCA\" type=\"16\" left=\"5\" top=\"65\" width=\"100\" height=\"14\"/>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void TheCostAccountingReferencesAreLockedWhenTheSideFormShows()
        {
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded before the two registration calls, so its types are in the
            // process when they run.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // LoadBatchActions takes its XML by ref, and a const cannot be passed that way, so the
            // XML is copied to a local first.
            string xml = UdfFormXml;
            application.LoadBatchActions(ref xml);

            // The form is found by the uid given in the XML, not by its type.
            Form form = application.Forms.Item("JEUDFs17je");
            Assert.False(form.Items.Item("U_TransType").Enabled);
            Assert.False(form.Items.Item("U_BaseRef").Enabled);
            Assert.False(form.Items.Item("U_BaseJERef").Enabled);
            // U_IsCA staying enabled shows that only the three cost accounting references are
            // locked.
            Assert.True(form.Items.Item("U_IsCA").Enabled);
        }
    }
}
