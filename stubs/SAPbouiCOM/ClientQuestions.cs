// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own questions, shown as its message box form
// (form type 0: the question 7, Yes 1 and No 2, with the load and item events as any form). Yes does what was
// asked unless a handler stops its press; No closes the box. Remove (1283) on a row of a setup screen that lists
// its table (Projects - Setup) asks before the row's record leaves the table; on a record screen (Distribution
// Rules), before the record shown is removed.
using System;
using System.Linq;

namespace SAPbouiCOM
{
    public partial class Form
    {
        /// <summary>What Yes (1) of a client's question does.</summary>
        internal Action Yes;
    }

    internal static class ClientQuestions
    {
        internal static Form Ask(Application app, string text, Action yes)
        {
            var box = app.Forms.Create(null, "0");
            box.Title = "System Message";
            ((StaticText)box.Items.Add("7", BoFormItemTypes.it_STATIC).Specific).Caption = text;
            ((Button)box.Items.Add("1", BoFormItemTypes.it_BUTTON).Specific).Caption = "Yes";
            ((Button)box.Items.Add("2", BoFormItemTypes.it_BUTTON).Specific).Caption = "No";
            box.Yes = yes;
            app.Forms.Show(box);
            return box;
        }

        /// <summary>Remove on a setup screen of no object: the row with the cursor goes from the screen's table (its first
        /// column is the key), once the user says Yes; the screen lists the table again. On a client screen's record, Yes
        /// removes the record. False on any other screen.</summary>
        internal static bool RemoveRow(Form form)
        {
            if (ClientScreens.Of(form) != null && form.Mode == BoFormMode.fm_OK_MODE)
            {
                Ask(form.App, "Do you want to remove this record?", () => FormData.Remove(form));
                return true;
            }
            var s = ClientScreens.All.FirstOrDefault(c => c.FormType == form.TypeEx && c.ObjectType == null && c.Header != null);
            var m = form.Items.All.Select(i => i.Specific).OfType<Matrix>().FirstOrDefault();
            var key = m?.Columns.All.FirstOrDefault(c => s != null && c.DataBind.TableName == s.Header);
            if (key == null) return false;
            int row = m.FocusRow;
            if (row < 1 || row > m.RowCount) return true;
            string code = m.CellValue(key.UniqueID, row);
            Ask(form.App, "Do you want to remove " + code + "?", () =>
            {
                Db.Query("DELETE FROM " + Db.Quote(s.Header) + " WHERE " + Db.Quote(key.DataBind.Alias) + " = @p0", code);
                ClientScreens.List(form, s);
                form.App.StatusBar.Show("Operation completed successfully", BoStatusBarMessageType.smt_Success);
            });
            return true;
        }
    }
}
