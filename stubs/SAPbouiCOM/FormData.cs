// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's data work on a form bound to a business
// object (a UDO, or a client screen's object: ClientRecords): add, update, find and browse its records through the DI stand-in's general service,
// with the form data events before and after (a client screen of no object, General Settings: the update events only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static partial class FormData
    {
        /// <summary>Button 1 ("OK"/"Add"/"Update"/"Find") by mode; false when the action failed or was stopped.</summary>
        internal static bool Ok(Form form)
        {
            var bo = form.BusinessObject;
            if (ClientNumbers.Ok(form) is bool numbers) return numbers;
            switch (form.Mode)
            {
                case BoFormMode.fm_ADD_MODE:
                    if (bo == null) return true;
                    if (ClientNumbers.Waiting(form) || ClientNumbers.Open(form.App, form, true) != null) return false;
                    return AddDocument(form);
                case BoFormMode.fm_UPDATE_MODE:
                    if (bo == null)
                    {
                        if (ClientScreens.All.Any(s => s.FormType == form.TypeEx) && !Settings(form)) return false;
                        form.SetModeQuietly(BoFormMode.fm_OK_MODE);
                        return true;
                    }
                    return Save(form, BoEventTypes.et_FORM_DATA_UPDATE);
                case BoFormMode.fm_FIND_MODE:
                    if (bo == null) return true;
                    return Find(form);
            }
            return true;
        }

        /// <summary>A new record for add mode, an empty one for find mode: DB data sources hold one record, matrices none.</summary>
        internal static void NewRecord(Form form)
        {
            foreach (var db in form.DataSources.DBDataSources.All)
            {
                db.Clear();
                if (db == MainSource(form)) db.InsertRecord(0, form.Mode == BoFormMode.fm_FIND_MODE);
                if (db == MainSource(form) && form.Mode == BoFormMode.fm_ADD_MODE && ClientScreens.Of(form) is ClientScreen screen) ClientRecords.ShowNew(screen, db);
            }
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>())
                if (m.Columns.All.Any(c => c.DataBind.DataBound && !c.DataBind.ToDataTable && !string.IsNullOrEmpty(c.DataBind.TableName)))
                    m.Clear();
            if (form.BusinessObject != null) form.BusinessObject.Key = null;
        }

        /// <summary>The data source of the object's main table (the UDO's header table), else the first DB data source of the form.</summary>
        internal static DBDataSource MainSource(Form form)
        {
            var bo = form.BusinessObject;
            if (ClientScreens.Of(form) is ClientScreen screen) return form.DataSources.DBDataSources.Find(screen.Header);
            if (bo != null)
            {
                if (bo.MainTable == null) bo.MainTable = UdoTables.Of(bo.Type)?.Table ?? string.Empty;
                var main = bo.MainTable.Length > 0 ? form.DataSources.DBDataSources.Find("@" + bo.MainTable) : null;
                if (main != null) return main;
            }
            return form.DataSources.DBDataSources.All.FirstOrDefault();
        }

        /// <summary>Adds the record of a form in add mode (a document whose numbers screens are done).</summary>
        internal static bool AddDocument(Form form) => Save(form, BoEventTypes.et_FORM_DATA_ADD);

        private static bool Save(Form form, BoEventTypes type)
        {
            // The client writes the matrices into their data sources before the before event too,
            // so the handlers read the lines the user typed.
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.FlushToDataSource();
            var before = Info(form, type, true, form.BusinessObject.Key);
            if (!form.App.RaiseFormDataEvent(before))
            {
                Client.Print("REFUSED: " + UserActions.Name(type) + " " + form.UniqueID);
                return false;
            }
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.FlushToDataSource();
            string key;
            string error = null;
            try
            {
                key = type == BoEventTypes.et_FORM_DATA_ADD ? Udo.Add(form) : Udo.Update(form);
            }
            catch (Exception e)
            {
                key = null;
                error = e.Message;
            }
            bool ok = error == null;
            if (ok) form.BusinessObject.Key = key;
            form.App.RaiseFormDataEvent(Info(form, type, false, key, ok));
            if (!ok)
            {
                form.App.StatusBar.Show(error, BoStatusBarMessageType.smt_Error);
                return false;
            }
            form.App.StatusBar.Show("Operation completed successfully", BoStatusBarMessageType.smt_Success);
            if (type == BoEventTypes.et_FORM_DATA_ADD)
            {
                form.SetModeQuietly(BoFormMode.fm_OK_MODE);
                form.Mode = BoFormMode.fm_ADD_MODE;
            }
            else
            {
                // After an update the client reloads the record and redraws the form: each matrix
                // and grid raises its load events (a grid keeps its data table).
                if (key != null) Udo.Read(form, key);
                form.SetModeQuietly(BoFormMode.fm_OK_MODE);
                LoadMatrices(form, true);
            }
            return true;
        }

        /// <summary>A client screen of no object (General Settings, Batch Management, Document Settings): the form data update
        /// events before and after; the client's own settings are kept by no table here, the batches Batch Management lists
        /// and the fields Document Settings binds of OADP are written.</summary>
        private static bool Settings(Form form)
        {
            if (!form.App.RaiseFormDataEvent(Info(form, BoEventTypes.et_FORM_DATA_UPDATE, true, null)))
            {
                Client.Print("REFUSED: " + UserActions.Name(BoEventTypes.et_FORM_DATA_UPDATE) + " " + form.UniqueID);
                return false;
            }
            try
            {
                ClientRecords.WriteBatches(form);
                ClientRecords.WriteSettings(form);
            }
            catch (ComException e)
            {
                form.App.StatusBar.Show(e.Message, BoStatusBarMessageType.smt_Error);
                return false;
            }
            form.App.RaiseFormDataEvent(Info(form, BoEventTypes.et_FORM_DATA_UPDATE, false, null, true));
            form.App.StatusBar.Show("Operation completed successfully", BoStatusBarMessageType.smt_Success);
            return true;
        }

        /// <summary>Find mode: the records whose fields match what the user typed; the first one is loaded.</summary>
        private static bool Find(Form form)
        {
            var keys = Udo.FindKeys(form);
            if (keys.Count == 0)
            {
                form.App.StatusBar.Show("No matching records found", BoStatusBarMessageType.smt_Warning);
                return false;
            }
            form.FoundKeys = keys;
            return Load(form, keys[0]);
        }

        /// <summary>Loads a record: form data load before, the record into the data sources and matrices, load after.</summary>
        internal static bool Load(Form form, string key)
        {
            var before = Info(form, BoEventTypes.et_FORM_DATA_LOAD, true, key);
            if (!form.App.RaiseFormDataEvent(before))
            {
                Client.Print("REFUSED: FORM_DATA_LOAD " + form.UniqueID);
                return false;
            }
            Udo.Read(form, key);
            form.BusinessObject.Key = key;
            form.SetModeQuietly(BoFormMode.fm_OK_MODE);
            foreach (var item in form.Items.All) item.ApplyAutoManaged(BoFormMode.fm_OK_MODE);
            LoadMatrices(form, false);
            form.App.RaiseFormDataEvent(Info(form, BoEventTypes.et_FORM_DATA_LOAD, false, key, true));
            return true;
        }

        /// <summary>Each matrix loads from its data sources (with grids: each grid too), with its matrix load events before and after.</summary>
        private static void LoadMatrices(Form form, bool grids)
        {
            foreach (var item in form.Items.All.Where(i => i.Type == BoFormItemTypes.it_MATRIX || grids && i.Type == BoFormItemTypes.it_GRID).ToList())
            {
                if (!UserActions.Raise(form, BoEventTypes.et_MATRIX_LOAD, true, item.UniqueID)) continue;
                (item.Specific as Matrix)?.LoadFromDataSource();
                UserActions.Raise(form, BoEventTypes.et_MATRIX_LOAD, false, item.UniqueID);
            }
        }

        /// <summary>Next, previous, first, last record of the object.</summary>
        internal static void Browse(Form form, string menu)
        {
            if (form.BusinessObject == null) return;
            var keys = Udo.AllKeys(form);
            if (keys.Count == 0)
            {
                form.App.StatusBar.Show("No records", BoStatusBarMessageType.smt_Warning);
                return;
            }
            int at = keys.IndexOf(form.BusinessObject.Key ?? string.Empty);
            switch (menu)
            {
                case ClientMenus.First: at = 0; break;
                case ClientMenus.Last: at = keys.Count - 1; break;
                case ClientMenus.Next: at = at < 0 || at + 1 >= keys.Count ? 0 : at + 1; break;
                case ClientMenus.Previous: at = at <= 0 ? keys.Count - 1 : at - 1; break;
            }
            Load(form, keys[at]);
        }

        /// <summary>Removes the shown record (a UDO's, through the general service): form data delete before and after.</summary>
        internal static void Remove(Form form)
        {
            var key = form.BusinessObject?.Key;
            if (key == null || form.Mode != BoFormMode.fm_OK_MODE) return;
            if (!form.App.RaiseFormDataEvent(Info(form, BoEventTypes.et_FORM_DATA_DELETE, true, key)))
            {
                Client.Print("REFUSED: FORM_DATA_DELETE " + form.UniqueID);
                return;
            }
            string error = null;
            try
            {
                Udo.Delete(form, key);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            form.App.RaiseFormDataEvent(Info(form, BoEventTypes.et_FORM_DATA_DELETE, false, key, error == null));
            if (error != null)
            {
                form.App.StatusBar.Show(error, BoStatusBarMessageType.smt_Error);
                return;
            }
            form.App.StatusBar.Show("Operation completed successfully", BoStatusBarMessageType.smt_Success);
            form.Mode = BoFormMode.fm_FIND_MODE;
        }

        internal static void Reload(Form form)
        {
            if (form.BusinessObject?.Key != null && form.Mode == BoFormMode.fm_OK_MODE) Load(form, form.BusinessObject.Key);
        }

        private static BusinessObjectInfo Info(Form form, BoEventTypes type, bool before, string key, bool success = false)
        {
            return new BusinessObjectInfo
            {
                FormUID = form.UniqueID, FormTypeEx = form.TypeEx, EventType = type, BeforeAction = before,
                ActionSuccess = !before && success, Type = form.BusinessObject?.Type, ObjectKey = Udo.ObjectKeyXml(form, key),
            };
        }
    }

    public partial class Form
    {
        internal List<string> FoundKeys { get; set; }
    }
}
