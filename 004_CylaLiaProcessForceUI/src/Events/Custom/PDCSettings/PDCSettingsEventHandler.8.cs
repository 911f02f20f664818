/*
 * Handles item events for the PDC settings custom form in SAP Business One. It resizes the form
 * from a layout XML and enables the resource code field only when the default scheduler combo
 * holds "R". It also fills the task list, query name, multiple resources view and resource code
 * from the user's picks. OnChooseFromListBefore opens the shared DataSelectorForm for the "IC" and
 * "CFL_MltRsc" lists, and OnDataSelectionAfter later receives what was picked for the same types.
 * Each write builds an IPDCSettings through UdoFactoryClass, copies the form into it with
 * LoadFromForm, changes one or two properties and writes everything back with LoadToForm.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using SharpLogger.Attributes;
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    /// <summary>
    /// The attribute ties this handler to the PDC settings form type, the same constant HandleEvent
    /// compares against.
    /// </summary>
    [EnableEvent(CustomForms.DorbeFenPDCSettings)]
    class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler()
        {
            // Building the resize info here means formresizer is set before any resize event can
            // reach OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        [LogInfo]
        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout XML must sit
            // under UI\Forms\Custom\PDCSettings relative to wherever the add-on runs.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PDCSettings\\DORBEFEN_PDCSettingsForm.xml");
        }

        [LogInfo]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Only a visible form is resized; events for a hidden form are ignored.
                if (form.Visible == true)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        [LogInfo]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for events whose FormTypeEx is the PDC settings form type, and
                // false for every other form.
                return (itemEvent.FormTypeEx == CustomForms.DorbeFenPDCSettings);
            }
            catch (Exception)
            {
                throw;
            }
        }

 [LogInfo]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the default scheduler combo drives this; changes in other combos do nothing
                // here.
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    Form form = itemEvent.CurrentForm;
                    Item defaultSchedulerComboBox = form.Items.Item("dftSchCbx");
                    ComboBox defaultSchedulerComboBoxSpecific = defaultSchedulerComboBox.Specific;
                    
                    Item resourceCodeTextBox = form.Items.Item("rscCodeTxB");

                    // Trim lets a padded value such as "R " still match, but the comparison is
                    // case-sensitive. "R" enables rscCodeTxB, and any other value, including
                    // empty, disables it.
                    if (defaultSchedulerComboBoxSpecific.Value.Trim() == "R")
                    {
                        resourceCodeTextBox.Enabled = true;
                    }
                    else
                    {
                        resourceCodeTextBox.Enabled = false;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        [LogInfo]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selections made for other master forms are ignored, and a null Values collection
                // returns without touching the form.
                if (evargs.MasterFormTypeEx == CustomForms.DorbeFenPDCSettings)
                {
                    if (evargs.Values == null)
                        return;

                    switch (evargs.Type)
                    {
                        // "IC" is the query list opened in OnChooseFromListBefore; its rows carry
                        // the QName and IntrnalKey columns read below.
                        case "IC":
                            bool dataSelected = false;

                            // An empty selection sets dataSelected to true, and that branch clears
                            // the linked query instead of setting one.
                            if (evargs.Values.Count == 0)
                                dataSelected = true;

                            try
                            {
                                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);

                                // The form is put into update mode before the values change; a
                                // form in add or update mode keeps its mode.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                                // The document is created empty and filled from the form, so every
                                // other field keeps its current value when written back.
                                IPDCSettings obj = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDC) as IPDCSettings;

                                ((obj as API.Core.UIUDOBean)).LoadFromForm(form);

                                if (dataSelected)
                                {
                                    // A task list ID of -1 with an empty query name is the same
                                    // cleared state OnValidateAfter writes when tsklst is emptied.
                                    obj.U_TaskListID = -1;
                                    obj.QueryName = "";
                                }
                                else
                                {
                                    // Only the first selected row is used; the selector is opened
                                    // with MultipleSelection false.
                                    obj.U_TaskListID = (Int32)evargs.Values.First().Value["IntrnalKey"];
                                    obj.QueryName = (string)evargs.Values.First().Value["QName"];
                                }

                                ((obj as API.Core.UIUDOBean)).LoadToForm(form);
                            }
                            catch (Exception ex)
                            {
                                // The error is rethrown with the same message and the original
                                // kept as the inner exception.
                                throw new Exception(ex.Message, ex);
                            }
                            break;
                        case "CFL_MltRsc":
                            // Only a selection of exactly one row is applied; zero rows or several
                            // leave the form untouched.
                            if (evargs.Values.Count == 1)
                            {
                                try
                                {
                                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                                    IPDCSettings obj = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDC) as IPDCSettings;
                                    ((obj as API.Core.UIUDOBean)).LoadFromForm(form);

                                    // The view code comes from the "Code" column of the
                                    // @CT_GR_OSVW query set up in OnChooseFromListBefore.
                                    obj.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];

                                    ((obj as API.Core.UIUDOBean)).LoadToForm(form);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.Message, ex);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        [LogInfo]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                ChooseFromListEvent eventChooseFromList = itemEvent.CFL_Event;

                switch (eventChooseFromList.ChooseFromListUID)
                {
                    // Lists saved user queries (OUQR) with their category names (OQCN). The query
                    // returns three columns, but only two captions are given, and GridVisibles
                    // hides IntrnalKey, which OnDataSelectionAfter still reads.
                    case "IC":
                        DataSelectorForm.Title = Translation.GetTranslatedMessage(TranslationWords.DORBEFEN_QueryList);
                        DataSelectorForm.DataTable =
                                @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new String[] { Translation.GetTranslatedMessage(TranslationWords.DORBEFEN_QRY_Categoty),
                                                            Translation.GetTranslatedMessage(TranslationWords.DORBEFEN_QRY_Name)};
                        DataSelectorForm.GridVisibles = new Boolean[] { true, true, false };
                        DataSelectorForm.OpenForm(eventChooseFromList.ChooseFromListUID, itemEvent, true);
                        // Cancelling the bubble stops the standard choose-from-list, so only the
                        // data selector is shown.
                        SetBubbleEvent(false);
                        break;
                    case "CFL_MltRsc":
                        try
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage(TranslationWords.DORBEFEN_QueryList);
                            string dataTable =
                                @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
                            // If this query throws, control goes to the catch. The selector is
                            // then never opened, and the error is rethrown with a translated
                            // message in front of the original one.
                            using (var rs = new QueryManager()
                            {
                                CommandText = dataTable
                            }.Execute())
                            {
                                // just to check if VIEW exits and user has proper rights.
                            }

                            // The same query text that was just executed is handed to the
                            // selector, so the grid shows the Code and Name columns that were
                            // checked.
                            DataSelectorForm.DataTable = dataTable;
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new String[] { Translation.GetTranslatedMessage(TranslationWords.CodeColumnDescription),
                                                            Translation.GetTranslatedMessage(TranslationWords.NameColumnDescription)};
                            DataSelectorForm.GridVisibles = new Boolean[] { true, true };
                            DataSelectorForm.OpenForm(eventChooseFromList.ChooseFromListUID, itemEvent, true);
                            SetBubbleEvent(false);
                        }
                        catch (Exception e)
                        {
                            // The bubble is cancelled on failure too, so the standard list does
                            // not open after the error.
                            SetBubbleEvent(false);
                            throw new Exception($"{Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled")}, {e.Message}", e);
                        }

                        break;
                    default:
                        break;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        [LogInfo]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a value the user actually changed is handled; validating an unchanged field
                // does nothing.
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ItemUID == "tsklst")
                    {
                        EditText editTextItem = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText;
                        String val = editTextItem.Value;
                        // Clearing the tsklst field resets the task list ID to -1 and empties the
                        // query name. A non-empty typed value is left as is, and the form mode is
                        // not changed here.
                        if (String.IsNullOrEmpty(val))
                        {
                            IPDCSettings obj = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDC) as IPDCSettings;
                            ((obj as API.Core.UIUDOBean)).LoadFromForm(itemEvent.CurrentForm);
                            obj.U_TaskListID = -1;
                            obj.QueryName = "";
                            ((obj as API.Core.UIUDOBean)).LoadToForm(itemEvent.CurrentForm);
                        }
                        
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        [LogInfo]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent eventChooseFromList = itemEvent.CFL_Event;

                // Needs at least one selected row and the CFL_ResCode list; other choose-from-list
                // events, or an empty selection, fall through with no change.
                if ((eventChooseFromList.SelectedObjects != null && eventChooseFromList.SelectedObjects.Rows.Count > 0) &&
                    eventChooseFromList.ChooseFromListUID == "CFL_ResCode")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    IPDCSettings obj = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDC) as IPDCSettings;

                    ((obj as API.Core.UIUDOBean)).LoadFromForm(itemEvent.CurrentForm);
                    try
                    {
                        // The value is read from the U_RscCode column of the first selected row.
                        // If that read throws for any reason, an empty string is stored instead,
                        // and the form is still written back.
                        obj.U_RscCode = eventChooseFromList.SelectedObjects.GetValue("U_RscCode", 0);
                    }
                    catch
                    {
                        obj.U_RscCode = String.Empty;
                    }
                    ((obj as API.Core.UIUDOBean)).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
