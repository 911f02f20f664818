// The client's message box (form type 0) that asks for the series of an order's adjustment documents:
// on load the handler turns it into the series, dates and memos dialog (the series the order's menu
// asks for, with their defaults); OK keeps the chosen series and the typed memo for the adjustment.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Both tests build the message box themselves as form type 0, with buttons 1 and 2 and static
    /// text 7 carrying the translated series question, and rely on the registered handlers to react
    /// to its load.
    /// </summary>
    public class AdjustmentSeriesMessageBoxTests
    {
        [Fact]
        public void TheSeriesQuestionBecomesTheSeriesDialog()
        {
            FreshDatabase.Make("sbo_test_clientscreens_adjmsg");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // What the order's menu sets before it asks: only an issue for production, and its memo.
            AdjustDocumentDetails.seriesForIssueForProduction = true;
            AdjustDocumentDetails.seriesForReceiptFromProduction = false;
            AdjustDocumentDetails.seriesForJournalEntries = false;
            AdjustDocumentDetails.DocMemo = "Adjustment of order 7";
            // Item 7's caption is the translated DORBEFEN_CHOOSESERIESFORDOCUMNTS text, built
            // through Translation so it matches the active language.
            string xml = "<Application><forms><action type=\"add\"><form uid=\"ADJMSG\" FormType=\"0\">" +
                "<items><action type=\"add\"><item uid=\"1\" type=\"4\"/><item uid=\"2\" type=\"4\"/>" +
                "<item uid=\"7\" type=\"8\"><specific caption=\"" + Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS") + "\"/></item>" +
                "</action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);
            // Fetched after LoadBatchActions returns; the assertions below expect cmbOIGE,
            // OIGESeries and DocRef to be on it by then.
            Gui.Form form = application.Forms.Item("ADJMSG");

            var issueSeries = (Gui.ComboBox)form.Items.Item("cmbOIGE").Specific;
            // With only the issue flag set, the issue combo is expected to hold one series, and
            // OIGESeries starts on it.
            Assert.Equal(1, issueSeries.ValidValues.Count);
            Assert.Equal(issueSeries.ValidValues.Item(0).Value, form.DataSources.UserDataSources.Item("OIGESeries").ValueEx);
            Assert.Equal("Adjustment of order 7", ((Gui.EditText)form.Items.Item("DocRef").Specific).Value);

            // Commands.Run is non-public and reached by reflection; "set" types text into an item,
            // "press" presses a button.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "set", new List<string> { "ADJMSG", "DocRef", "Scrap correction" } });
            // Pressing item 1 is what the assertions check: the chosen series is stored under key
            // 60 of seriesForDocuments and the typed memo in DocMemo.
            run.Invoke(null, new object[] { application, "press", new List<string> { "ADJMSG", "1" } });

            // The combo value is a string; parsed to int it must equal the stored series.
            Assert.Equal(int.Parse(issueSeries.ValidValues.Item(0).Value), AdjustDocumentDetails.seriesForDocuments["60"]);
            Assert.Equal("Scrap correction", AdjustDocumentDetails.DocMemo);
        }

        [Fact]
        public void AClearedDateStillKeepsTheTypedMemo()
        {
            FreshDatabase.Make("sbo_test_clientscreens_adjmsgdate");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // AdjustDocumentDetails is static and shared between tests, so each test sets every
            // flag and the memo itself rather than rely on what another left.
            AdjustDocumentDetails.seriesForIssueForProduction = true;
            AdjustDocumentDetails.seriesForReceiptFromProduction = false;
            AdjustDocumentDetails.seriesForJournalEntries = false;
            AdjustDocumentDetails.DocMemo = "Adjustment of order 8";
            string xml = "<Application><forms><action type=\"add\"><form uid=\"ADJMSGD\" FormType=\"0\">" +
                "<items><action type=\"add\"><item uid=\"1\" type=\"4\"/><item uid=\"2\" type=\"4\"/>" +
                "<item uid=\"7\" type=\"8\"><specific caption=\"" + Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS") + "\"/></item>" +
                "</action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // edDate is emptied before the memo is typed; the press must still copy DocRef into
            // DocMemo.
            run.Invoke(null, new object[] { application, "set", new List<string> { "ADJMSGD", "edDate", "" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { "ADJMSGD", "DocRef", "Scrap correction" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { "ADJMSGD", "1" } });

            Assert.Equal("Scrap correction", AdjustDocumentDetails.DocMemo);
        }
    }
}
