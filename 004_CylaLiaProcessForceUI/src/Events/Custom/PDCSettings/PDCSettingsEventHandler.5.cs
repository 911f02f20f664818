/*
 * Drives the PDC settings form: it picks which events it takes, resizes the form from a layout
 * file, switches one field's editability from a combo box, and writes lookup picks back into the
 * form. Lookups go through one sequence: OnChooseFromListBefore fills the shared static properties
 * of DataSelectorForm, opens it and stops the native list. The picked rows come back later through
 * OnDataSelectionAfter, matched by the same UID string. Every change to the form's data copies the
 * form into a fresh PDC settings UDO, changes fields there, and copies the UDO back with
 * LoadToForm.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using System;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    /// <summary>
    /// Events from the DORBEFEN_PDCSettings form are routed to this handler.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The layout data is loaded once per handler instance, so the constructor throws if the
        /// layout file cannot be read.
        /// </summary>
        public PDCSettingsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// The path is built from the process's current directory, so the layout XML must sit under
        /// UI\Forms\Custom\PDCSettings beneath whatever directory the add-on runs in.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PDCSettings\DORBEFEN_PDCSettingsForm.xml");
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hidden forms are skipped, so only a visible form is laid out again after a
                // resize.
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Filters on the form type rather than the form UID, so every open instance of
                // this form is handled.
                return itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Only the default-schedule combo is acted on; changes to any other combo leave the form
        /// untouched.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.Item itemComboBox = form.Items.Item("dftSchCbx");
                    SAPbouiCOM.ComboBox combobox = itemComboBox.Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.Item itemEditText = form.Items.Item("rscCodeTxB");
                    // The value is trimmed before the compare, so "R " also enables the resource
                    // code box; any other value, including an empty one, disables it.
                    if (combobox.Value.Trim() == "R")
                    {
                        itemEditText.Enabled = true;
                    }
                    else
                    {
                        itemEditText.Enabled = false;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Receives the rows picked in the DataSelector form; evargs.Type carries the UID that
        /// OnChooseFromListBefore passed to OpenForm, which selects the branch.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
                {
                    switch (evargs.Type)
                    {
                        case "IC":
                            {
                                bool isempty = false;
                                // A confirmed selection with no rows is taken as a request to
                                // clear the task list link rather than being ignored.
                                if (evargs.Values.Count == 0)
                                {
                                    isempty = true;
                                }
                                try
                                {
                                    SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                    // Switching from OK to Update mode marks the form as changed
                                    // so the new values can be saved; other modes, such as Add,
                                    // are left as they are.
                                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                    API.Documents.PDCSettings.IPDCSettings UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PDCSettings) as API.Documents.PDCSettings.IPDCSettings;
                                    // The UDO is filled from the form first so that only the
                                    // fields set below change when it is written back.
                                    UDO.LoadFromForm(form);
                                    if (isempty)
                                    {
                                        // -1 with an empty query name is the "no task list" state;
                                        // OnValidateAfter writes the same pair when the field is
                                        // cleared by hand.
                                        UDO.U_TaskListID = -1;
                                        UDO.QueryName = "";
                                    }
                                    else
                                    {
                                        // Only the first row is used, which matches the single
                                        // selection set up for "IC". "IntrnalKey" and "QName" are
                                        // column names from the selector's query, so renaming them
                                        // there breaks these lookups.
                                        UDO.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                                        UDO.QueryName = (string)evargs.Values.First().Value["QName"];
                                    }
                                    UDO.LoadToForm(form);
                                }
                                catch (Exception e)
                                {
                                    // Wraps the error while keeping the original message and inner
                                    // exception.
                                    throw new Exception(e.Message, e);
                                }
                            }
                            break;
                        case "CFL_MltRsc":
                            {
                                // Proceeds only on exactly one selected row; an empty or multiple
                                // selection leaves the form unchanged.
                                if (evargs.Values.Count == 1)
                                {
                                    try
                                    {
                                        SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                        {
                                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }
                                        API.Documents.PDCSettings.IPDCSettings UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PDCSettings) as API.Documents.PDCSettings.IPDCSettings;
                                        UDO.LoadFromForm(form);
                                        // "Code" must match the first column of the query built
                                        // for "CFL_MltRsc" in OnChooseFromListBefore.
                                        UDO.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];
                                        UDO.LoadToForm(form);
                                    }
                                    catch (Exception e)
                                    {
                                        throw new Exception(e.Message, e);
                                    }


                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The DataSelector settings are static and shared, so each branch sets all of them before
        /// OpenForm to avoid carrying over values from an earlier lookup.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                switch (oCFLEvento.ChooseFromListUID)
                {
                    case "IC":
                        {
                            UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                            // The query returns three columns: category name, query name and
                            // internal key. The key is needed later in OnDataSelectionAfter but is
                            // hidden by the third false in GridVisibles.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                            UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                            UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
                            UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                            // Two captions for three columns; the last column is hidden, so no
                            // caption is needed for it.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Name") };
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { true, true, false };
                            UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(oCFLEvento.ChooseFromListUID, itemEvent, true);

                            // Stops the event from bubbling, so the platform's own
                            // choose-from-list window does not open alongside the selector.
                            this.SetBubbleEvent(false);
                        }
                        break;
                    case "CFL_MltRsc":
                        {
                            try
                            {

                                UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                                string query = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
                                // Runs the query once and disposes the result at once. This makes
                                // a query failure surface here, before the selector opens, where
                                // the catch below can report it.
                                using (CTRecordset recordSet = new QueryManager() { CommandText = query }.Execute(string.Empty)) { }
                                UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = query;
                                UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                                UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
                                UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                                UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("CodeColumnDescription"), Core.Translations.Translation.GetTranslatedMessage("NameColumnDescription") };
                                UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { true, true };
                                UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(oCFLEvento.ChooseFromListUID, itemEvent, true);

                                this.SetBubbleEvent(false);
                            }
                            catch (Exception e)
                            {
                                // Bubbling is also stopped on failure, so the native list does not
                                // open after the error.
                                this.SetBubbleEvent(false);
                                // The new message puts the translated text first, then the
                                // original error text, and keeps the original exception as the
                                // inner one.
                                throw new Exception(string.Format("{0}, {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled"), e.Message), e);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Acts only when the task list field was changed and is now empty; a typed non-empty value
        /// is left alone.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst" && string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value))
                {
                    API.Documents.PDCSettings.IPDCSettings UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PDCSettings) as API.Documents.PDCSettings.IPDCSettings;
                    UDO.LoadFromForm(itemEvent.CurrentForm);
                    // Clears both the ID and the query name, so the form shows no half-cleared
                    // link.
                    UDO.U_TaskListID = -1;
                    UDO.QueryName = "";
                    UDO.LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Handles the platform's native choose-from-list, unlike the "IC" and "CFL_MltRsc"
        /// lookups, which go through DataSelector; an empty or cancelled pick is skipped.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent SelectedData = itemEvent.CFL_Event;
                if (SelectedData.SelectedObjects != null && SelectedData.SelectedObjects.Rows.Count > 0)
                {
                    switch (SelectedData.ChooseFromListUID)
                    {
                        case "CFL_ResCode":
                            {
                                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                API.Documents.PDCSettings.IPDCSettings UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_PDCSettings) as API.Documents.PDCSettings.IPDCSettings;
                                UDO.LoadFromForm(itemEvent.CurrentForm);
                                try
                                {
                                    // Reads the "U_RscCode" column of the first chosen row. If
                                    // that read throws, the resource code is set to an empty
                                    // string instead of failing the event.
                                    UDO.U_RscCode = (string)SelectedData.SelectedObjects.GetValue("U_RscCode", 0);
                                }
                                catch
                                {
                                    UDO.U_RscCode = string.Empty;
                                }

                                // Copies the updated UDO back into the form, the same final step
                                // as the other handlers that change the form's data.
                                UDO.LoadToForm(itemEvent.CurrentForm);
                            }
                            break;
                        default:
                            break;
                    }

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
