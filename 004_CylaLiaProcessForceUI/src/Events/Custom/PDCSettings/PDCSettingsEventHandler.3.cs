/*
 * Handles the UI events of the form whose type is "DORBEFEN_PDCSettings". It resizes the form from
 * a layout XML and enables the resource code box based on a combo value. It also fills fields from
 * selection dialogs. The query list and multiple-resources view lookups are intercepted before the
 * standard choose-from-list opens and sent to the data selector, whose result returns in
 * OnDataSelectionAfter. Every field update follows one round trip: move an unchanged form into
 * update mode, create a PDC settings document from the factory, load it from the form, set one or
 * two properties, then load it back into the form.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Aspects;
using SAPbouiCOM;
using System;
using System.Data;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PDCSettings")]

    internal class PDCSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize description once per handler instance, so every later resize reuses
        /// the same parsed layout.
        /// </summary>
        public PDCSettingsEventHandler() : base() { InitializeFormResizeInfo(); }

        public void InitializeFormResizeInfo()
        {
            // The path is relative to the process's current working directory, so starting the
            // process from another directory points at a different XML file.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PDCSettings\\DORBEFEN_PDCSettingsForm.xml");
        }
        #region PostSharp

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            // Hidden forms are not resized; the layout is applied only while the form is visible.
            if (Form.Visible)
                formresizer.Resize(ref Form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type reach the handlers below; every other form type
            // is passed over.
            return itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
        }
        #endregion
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "dftSchCbx")
            {
                var Form = itemEvent.CurrentForm;
                var combo = Form.Items.Item("dftSchCbx");
                ComboBox typ = combo.Specific;
                var rscCode = Form.Items.Item("rscCodeTxB");

                // Only the trimmed value "R" enables the resource code box; any other value,
                // including an empty one, disables it.
                if (typ.Value.Trim() == "R")
                {
                    rscCode.Enabled = true;
                }
                else
                {
                    rscCode.Enabled = false;
                }
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Results from other master forms are ignored, as are results with a null value
            // collection; an empty collection is still processed.
            if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
            {
                switch (evargs.Type)
                {
                    case "IC":
                        {
                            bool clearTaskFlag = false;
                            // For "IC", an empty selection means the user cleared the query, so
                            // the task list is reset instead of being filled.
                            if (evargs.Values.Count == 0) clearTaskFlag = true;

                            try
                            {
                                var Form = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                // An unchanged form is switched to update mode so the new values
                                // can be saved; add or find mode is left as it is.
                                if (Form.Mode == BoFormMode.fm_OK_MODE)
                                    Form.Mode = BoFormMode.fm_UPDATE_MODE;
                                // The document first reads every current form value, so LoadToForm
                                // writes all of them back and only the properties set below
                                // differ.
                                IPDCSettings pdc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PDCSettings) as IPDCSettings;
                                (pdc as API.Core.UIUDOBean).LoadFromForm(Form);
                                if (clearTaskFlag)
                                {
                                    pdc.U_TaskListID = -1;
                                    pdc.QueryName = "";
                                }
                                else
                                {
                                    // Only the first selected row is used. "IntrnalKey" and
                                    // "QName" are columns of the query built in
                                    // OnChooseFromListBefore, and the casts expect an int and a
                                    // string.
                                    pdc.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                                    pdc.QueryName = (string)evargs.Values.First().Value["QName"];
                                }
                                (pdc as API.Core.UIUDOBean).LoadToForm(Form);
                                
                            }
                            catch (Exception ex)
                            {
                                // Rethrows with the same message and keeps the original exception
                                // as the inner exception.
                                throw new Exception(ex.Message, ex);
                            }
                            break;
                        }
                    case "CFL_MltRsc":
                        {
                            // The view code is written only when exactly one row comes back; zero
                            // or several rows leave the form untouched.
                            if (evargs.Values.Count == 1)
                            {
                                try
                                {
                                    var Form = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                    if (Form.Mode == BoFormMode.fm_OK_MODE)
                                        Form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    IPDCSettings pdc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PDCSettings) as IPDCSettings;
                                    (pdc as API.Core.UIUDOBean).LoadFromForm(Form);
                                    // "Code" is the first column of the "@CT_GR_OSVW" query opened
                                    // for this lookup.
                                    pdc.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];
                                    (pdc as API.Core.UIUDOBean).LoadToForm(Form);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.Message, ex);
                                }
                            }
                            break;
                        }
                }
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL_event = itemEvent.CFL_Event;

            switch (CFL_event.ChooseFromListUID)
            {
                case "IC":
                    {
                        // For "IC", the selector lists each saved query with its category name by
                        // joining queries to categories on the category id.
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        var SQL = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";

                        DataSelectorForm.DataTable = SQL;

                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"), Translation.GetTranslatedMessage("DORBEFEN_QRY_Name") };
                        // Three columns are selected but only two captions are given; the third
                        // flag hides "IntrnalKey", which is read back from the selection in
                        // OnDataSelectionAfter.
                        DataSelectorForm.GridVisibles = new bool[] { true, true, false };
                        DataSelectorForm.OpenForm(CFL_event.ChooseFromListUID, itemEvent, true);
                        // Cancelling the event stops the standard choose-from-list, so only the
                        // data selector is shown.
                        SetBubbleEvent(false);
                        break;
                    }
                case "CFL_MltRsc":
                    {
                        try
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");

                            var SQL = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";

                            // The query runs once and its result is disposed unused, so a failure
                            // here surfaces in the catch below before the selector opens.
                            using (var dt = new QueryManager() { CommandText = SQL }.Execute(string.Empty))
                            {
                            }

                            DataSelectorForm.DataTable = SQL;

                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("CodeColumnDescription"),
                                    Translation.GetTranslatedMessage("NameColumnDescription"),
                                };
                            // Two visible columns match the two selected columns, "Code" and
                            // "Name".
                            DataSelectorForm.GridVisibles = new bool[] { true, true };
                            DataSelectorForm.OpenForm(CFL_event.ChooseFromListUID, itemEvent, true);
                            SetBubbleEvent(false);
                        }
                        catch (Exception ex)
                        {
                            // The standard dialog is cancelled on failure too, then the error is
                            // rethrown with a translated message prefixed to the original one.
                            SetBubbleEvent(false);
                            throw new Exception($"{Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled")}, {ex.Message}", ex);
                        }

                        break;
                    }
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the task list box changed and was left empty. It then resets the task
            // list ID to -1 and the query name to empty, the same as an empty "IC" selection.
            if (itemEvent.ItemChanged)
                if (itemEvent.ItemUID == "tsklst")
                {
                    var UID = itemEvent.ItemUID;
                    var Form = itemEvent.CurrentForm;
                    var TaskListEdit = Form.Items.Item(UID);

                    if (string.IsNullOrEmpty((TaskListEdit.Specific as EditText).Value))
                    {
                        IPDCSettings pdc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PDCSettings) as IPDCSettings;
                        (pdc as API.Core.UIUDOBean).LoadFromForm(Form);
                        pdc.U_TaskListID = -1;
                        pdc.QueryName = "";
                        (pdc as API.Core.UIUDOBean).LoadToForm(Form);
                    }
                }
        }
        /// <summary>
        /// Applies a resource chosen in the standard choose-from-list to the document, but only for
        /// "CFL_ResCode" and only when at least one row was selected.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            var CFL_event = itemEvent.CFL_Event;

            if (CFL_event.SelectedObjects != null)
            {
                if (CFL_event.SelectedObjects.Rows.Count > 0)
                {
                    switch (CFL_event.ChooseFromListUID)
                    {
                        case "CFL_ResCode":
                            {
                                // The switch to update mode happens only after a selection exists,
                                // so a cancelled dialog leaves the form mode unchanged.
                                if (Form.Mode == BoFormMode.fm_OK_MODE)
                                    Form.Mode = BoFormMode.fm_UPDATE_MODE;

                                IPDCSettings pdc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PDCSettings) as IPDCSettings;
                                (pdc as API.Core.UIUDOBean).LoadFromForm(Form);
                                try { 
                                   // Reads "U_RscCode" from the first selected row only.
                                   pdc.U_RscCode = CFL_event.SelectedObjects.GetValue("U_RscCode", 0);
                                }
                                catch {
                                    // Any exception while reading the value leaves the resource
                                    // code empty instead of stopping the event.
                                    pdc.U_RscCode = string.Empty;
                                }

                                (pdc as API.Core.UIUDOBean).LoadToForm(Form);
                                break;
                            }
                    }
                }
            }
        }
    }
}
