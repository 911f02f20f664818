using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using SAPbobsCOM;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.API
{
    /// <summary>
    /// The add-on attached to the stand-in client on the test's database: screens opened behind their licence check
    /// (as the menu entry's form loads after it) and the user's actions given as the stand-in client's command lines.
    /// </summary>
    internal sealed class ClientUser
    {
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        internal readonly Gui.Application Application;

        internal ClientUser()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Application = api.GetApplication();
            ConnectionHolder.Application = Application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
        }

        /// <summary>Opens the screen of the menu entry; returns its form UID.</summary>
        internal string Open(string menu) => FormDispatcher.Dispatch(menu).LoadForm().UniqueID;

        /// <summary>One action: the command and its words (menu, set, cell, press, choose, rclick ...).</summary>
        internal void Do(params string[] words) => run.Invoke(null, new object[] { Application, words[0], words.Skip(1).ToList() });

        /// <summary>The rows a query gives, their values joined by spaces and the rows by " | ".</summary>
        internal static string Rows(Company company, string sql)
        {
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery(sql);
            var rows = new System.Collections.Generic.List<string>();
            for (; !rs.EoF; rs.MoveNext())
                rows.Add(string.Join(" ", Enumerable.Range(0, rs.Fields.Count).Select(i => rs.Fields.Item(i).Value.ToString().Trim())));
            return string.Join(" | ", rows);
        }

        /// <summary>The newest open form of the type.</summary>
        internal Gui.Form Form(string type) =>
            Enumerable.Range(0, Application.Forms.Count).Select(i => Application.Forms.Item(i)).LastOrDefault(f => f.TypeEx == type);
    }
}
