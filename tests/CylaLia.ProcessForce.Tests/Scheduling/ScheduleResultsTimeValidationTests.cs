using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The scheduling board's handler (DORBEFEN_MORSEMRESH) validates the planned start time typed
    /// into the header (psdt): an entry that reads as a time is written back as HH:mm, one that does
    /// not is refused and left as typed.
    /// </summary>
    public class ScheduleResultsTimeValidationTests
    {
        [Fact]
        public void ATypedStartTimeIsRewrittenAsHoursAndMinutesAndANonTimeIsRefused()
        {
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // the board's header start time field, as the handler reads it (the board has no form XML)
            string uid = "B" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string xml = "<Application><forms><action type=\"add\"><form FormType=\"DORBEFEN_MORSEMRESH\" uid=\"" + uid + "\" visible=\"1\">" +
                "<datasources><userdatasources><action type=\"add\"><datasource uid=\"psdtDs\" type=\"9\" size=\"10\"/></action></userdatasources></datasources>" +
                "<items><action type=\"add\"><item uid=\"psdt\" type=\"16\"><specific><databind databound=\"1\" alias=\"psdtDs\"/></specific></item></action></items>" +
                "</form></action></forms></Application>";
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item(uid);

            Type actions = typeof(SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            MethodInfo set = actions.GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static);
            set.Invoke(null, new object[] { form, form.Items.Item("psdt"), "830" });
            Assert.Equal("08:30", ((EditText)form.Items.Item("psdt").Specific).Value);

            set.Invoke(null, new object[] { form, form.Items.Item("psdt"), "2561" });
            Assert.Equal("2561", ((EditText)form.Items.Item("psdt").Specific).Value);
            form.Close();
        }
    }
}
