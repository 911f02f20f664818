// Stand-in for the ERP client's UI API (SAPbouiCOM): what the client does when a form changes mode or closes.
using System.Linq;

namespace SAPbouiCOM
{
    internal static class FormModes
    {
        /// <summary>A mode set by the add-on or the user: add and find start from an empty record; items follow their
        /// auto-managed attributes.</summary>
        internal static void OnModeSet(Form form, BoFormMode mode)
        {
            if (mode == BoFormMode.fm_ADD_MODE || mode == BoFormMode.fm_FIND_MODE)
                FormData.NewRecord(form);
            foreach (var item in form.Items.All)
                item.ApplyAutoManaged(mode);
        }

        /// <summary>Button 1 reads what it does in the form's mode, as the client labels it.</summary>
        internal static void Relabel(Form form)
        {
            if (form.Items.Find("1")?.Specific is Button button)
                button.Caption = form.Mode == BoFormMode.fm_ADD_MODE ? "Add" : form.Mode == BoFormMode.fm_UPDATE_MODE ? "Update" : form.Mode == BoFormMode.fm_FIND_MODE ? "Find" : "OK";
        }

        /// <summary>Data > Duplicate: the shown record's values stay, in add mode, to be added as a new record.</summary>
        internal static void Duplicate(Form form)
        {
            form.SetModeQuietly(BoFormMode.fm_ADD_MODE);
            if (form.BusinessObject != null) form.BusinessObject.Key = null;
            foreach (var item in form.Items.All)
                item.ApplyAutoManaged(BoFormMode.fm_ADD_MODE);
        }

        /// <summary>Closes a form: close before (unless the form is removed), unload before, close after, unload after.</summary>
        internal static void CloseForm(Form form, bool raiseBefore)
        {
            if (form.Closed || form.UniqueID == Forms.MainMenuUid) return;
            if (raiseBefore && !UserActions.Raise(form, BoEventTypes.et_FORM_CLOSE, true)) return;
            if (!UserActions.Raise(form, BoEventTypes.et_FORM_UNLOAD, true)) return;
            // The add-on's close-after handlers still read the form (its data sources, grids, parent link).
            UserActions.Raise(form, BoEventTypes.et_FORM_CLOSE, false);
            form.MarkClosed();
            form.App.Forms.Remove(form);
            UserActions.Raise(form, BoEventTypes.et_FORM_UNLOAD, false);
            // The form's own entries go with it; an entry of the client's menus that it lists stays the client's.
            foreach (var m in form.Menu.List.ToList().Where(m => m.Parent == null && !form.App.Menus.List.Contains(m))) m.Detach();
            form.App.Forms.ActivateNext();
        }
    }
}
