// The test protocol screen (menu DORBEFEN_51): a protocol added with two property lines, the first entered
// through the matrix's right-click add entry, the second through Data > Add Row; each property picked on a
// new line gets the next sequence (ten more than the highest); an expression and range typed on a line are kept.
// A protocol updated and found again shows its lines, and the next update keeps them.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The first test drives the form through Commands.Run. The second uses the ClientUser helper,
    /// whose Open returns the form uid passed to each Do.
    /// </summary>
    public class TestProtocolPropertyLinesTests
    {
        [Fact]
        public void AProtocolIsAddedWithTwoPropertyLinesInSequence()
        {
            // Both the protocol and property objects are created, since the lines are chosen from
            // @DORBEFEN_OTPR.
            Company company = FreshDatabase.Make("sbo_test_qc_protocol_lines", "QualityControl.TestProtocol", "QualityControl.TestProperty");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The choose commands pick by Code: "1" is PH and "2" is MOIST.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OTPR\" (\"Code\", \"Name\", \"U_TestPrpCode\", \"U_TestPrpName\") VALUES ('1', '1', 'PH', 'Acidity'), ('2', '2', 'MOIST', 'Moisture')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // words[0] is the command. GetRange(1, Length - 1) passes the remaining words as
                // its arguments.
                System.Action<string[]> user = words => run.Invoke(null, new object[] { application, words[0], new List<string>(words).GetRange(1, words.Length - 1) });

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_51").LoadForm();
                application.ActivateMenuItem("1282");
                // The protocol code is typed before the first line is added.
                user(new[] { "set", form.UniqueID, "tprCodTbx", "PRC1" });
                user(new[] { "rclick", form.UniqueID, "tprPrpMtx", "prpCodCol", "1" });
                // The entry's uid is the form's TypeEx plus "|tprPrpMtx|add". The second test
                // writes it with DORBEFEN_TestPrcl directly.
                user(new[] { "menu", form.TypeEx + "|tprPrpMtx|add", form.UniqueID });
                user(new[] { "choose", form.UniqueID, "tprPrpMtx", "prpCodCol", "1", "1" });
                // Menu 1292 adds row 2, which is filled by the next choose.
                user(new[] { "menu", "1292", form.UniqueID });
                // Sequence trace: PH on row 1 gets 10 (no sequence yet, 0 + 10); MOIST on row 2
                // gets 20 (10 + 10).
                user(new[] { "choose", form.UniqueID, "tprPrpMtx", "prpCodCol", "2", "2" });

                // Typed cells stay past the handlers' reloads: "between" opens the upper value to typing.
                user(new[] { "cell", form.UniqueID, "tprPrpMtx", "prpExpCol", "1", "BT" });
                // The range cells are typed only after both picks, so the handlers' later reloads
                // are also tested for keeping them.
                user(new[] { "cell", form.UniqueID, "tprPrpMtx", "prpFrmCol", "1", "4" });
                user(new[] { "cell", form.UniqueID, "tprPrpMtx", "prpToCol", "1", "9" });
                user(new[] { "press", form.UniqueID, "1" });

                // The range values are cast to float so that 4 reads "4". concat_ws skips NULLs,
                // so MOIST, with no expression or range, gives just "MOIST 20". ORDER BY LineId
                // puts the lines in row order.
                rs.DoQuery("SELECT string_agg(concat_ws(' ', \"U_PrpCode\", \"U_Sequence\", \"U_Expression\", \"U_RangeValueFrom\"::float, \"U_RangeValueTo\"::float), ', ' ORDER BY \"LineId\") FROM \"@DORBEFEN_TCL2\"");
                Assert.Equal("PH 10 BT 4 9, MOIST 20", rs.Fields.Item(0).Value.ToString());
            }
            finally
            {
                // Disconnects on every outcome.
                company.Disconnect();
            }
        }

        [Fact]
        public void AProtocolFoundAfterAnUpdateShowsItsLinesAndKeepsThem()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_protocol_update", "QualityControl.TestProtocol", "QualityControl.TestProperty");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery("INSERT INTO \"@DORBEFEN_OTPR\" (\"Code\", \"Name\", \"U_TestPrpCode\") VALUES ('1', '1', 'PH')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_51");
            user.Do("menu", "1282");
            user.Do("set", form, "tprCodTbx", "PRC1");
            user.Do("rclick", form, "tprPrpMtx", "prpCodCol", "1");
            // The same add entry as in the first test, with the form type written out.
            user.Do("menu", "DORBEFEN_TestPrcl|tprPrpMtx|add", form);
            user.Do("choose", form, "tprPrpMtx", "prpCodCol", "1", "1");
            user.Do("press", form, "1");
            // Two passes, each finding PRC1, checking it has one property line, renaming it and
            // updating. The second pass can only find one line if the first update kept it.
            foreach (string name in new[] { "Acidity", "Acidity check" })
            {
                user.Do("menu", "1281");
                user.Do("set", form, "tprCodTbx", "PRC1");
                user.Do("press", form, "1");
                // The RowCount of 1 is read right after the find, before the name is changed.
                Assert.Equal(1, ((Gui.Matrix)user.Application.Forms.Item(form).Items.Item("tprPrpMtx").Specific).RowCount);
                user.Do("set", form, "tprNamTbx", name);
                user.Do("press", form, "1");
            }
            // "Acidity check" is the name from the last pass. PH joined to it shows the line still
            // belongs to the header after both updates.
            Assert.Equal("Acidity check PH", ClientUser.Rows(company, "SELECT H.\"U_TestPrclName\", L.\"U_PrpCode\" FROM \"@DORBEFEN_OTCL\" H JOIN \"@DORBEFEN_TCL2\" L ON L.\"Code\" = H.\"Code\""));
            company.Disconnect();
        }
    }
}
