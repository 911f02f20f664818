/*
 * Handles UI events for forms of type DORBEFEN_PDCSettings in an SAPbouiCOM add-in. It resizes the
 * form's controls from a layout XML file and enables the resource code field only for one default
 * combo value. It opens the shared DataSelectorForm for the "IC" and "CFL_MltRsc" lists, then
 * writes the chosen row back in OnDataSelectionAfter. Every write follows the same round trip:
 * create a PDC settings bean from the factory, load it from the form, set fields, and load it back
 * to the form. Most writes first move the form from OK to Update mode so the change can be saved.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    /// <summary>
    /// The form type given here is the same string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PDCSettings")]
    internal class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler()
        {
            // Layout info is built once per handler instance and reused for every later resize.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, not the assembly location,
            // so it resolves only when the working directory holds the UI\Forms folder.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(
                System.Environment.CurrentDirectory +
                "\\UI\\Forms\\Custom\\PDCSettings\\DORBEFEN_PDCSettingsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form myform = itemEvent.CurrentForm;
            // Hidden forms are skipped and only visible ones are rearranged.
            if (myform.Visible)
            {
                formresizer.Resize(ref myform);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The base class passes events to this handler only when this returns true, so other
            // form types are ignored here.
            var result = itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
            return result;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "dftSchCbx")
            {
                Form myForm = itemEvent.CurrentForm;
                Item dftSchCbxItem = myForm.Items.Item("dftSchCbx");
                ComboBox dftSchCbx = dftSchCbxItem.Specific;
                Item rscCodeTxB = myForm.Items.Item("rscCodeTxB");

                // Only the trimmed value "R" enables rscCodeTxB. Any other value, including an
                // empty one, disables it.
                if (dftSchCbx.Value.Trim() == "R")
                {
                    rscCodeTxB.Enabled = true;
                }
                else
                {
                    rscCodeTxB.Enabled = false;
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Selections from other master forms are ignored, as are null Values. An empty Values
            // list still reaches the cases below and is treated as a cleared selection for "IC".
            if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" &&
                evargs.Values != null)
            {
                switch (evargs.Type)
                {
                    case "IC":
                        bool isEmpty = false;
                        if (evargs.Values.Count == 0)
                        {
                            isEmpty = true;
                        }

                        try
                        {
                            var masterForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                            // Only OK mode is changed. Add or Update mode is left as it is.
                            if (masterForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                masterForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            // The bean is first filled from the form, so writing it back keeps
                            // every field except those set below.
                            var pdcSettingsBean =
                                Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                    ObjectTypes.PDCGeneralSettings) as IPDCSettings;
                            (pdcSettingsBean as UIUDOBean).LoadFromForm(masterForm);
                            if (isEmpty)
                            {
                                // A cleared selection stores -1 and an empty query name, the same
                                // values OnValidateAfter writes when tsklst is emptied.
                                pdcSettingsBean.U_TaskListID = -1;
                                pdcSettingsBean.QueryName = "";
                            }
                            else
                            {
                                // Only the first selected row is used. "IntrnalKey" and "QName"
                                // are columns of the "IC" query, and a cast mismatch throws into
                                // the catch below.
                                pdcSettingsBean.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                                pdcSettingsBean.QueryName = (string)evargs.Values.First().Value["QName"];
                            }

                            (pdcSettingsBean as UIUDOBean).LoadToForm(masterForm);
                        }
                        catch (Exception ex)
                        {
                            // The rethrow keeps the original message and adds the original
                            // exception as the inner one.
                            throw new Exception(ex.Message, ex);
                        }

                        break;
                    case "CFL_MltRsc":
                        // The view is applied only when exactly one row is selected. Zero or
                        // several rows leave the form unchanged.
                        if (evargs.Values.Count == 1)
                        {
                            try
                            {
                                var masterForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                if (masterForm.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    masterForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }

                                var pdcSettingsBean =
                                    Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                        ObjectTypes.PDCGeneralSettings) as IPDCSettings;
                                (pdcSettingsBean as UIUDOBean).LoadFromForm(masterForm);
                                // "Code" is the first column returned by the "CFL_MltRsc" query.
                                pdcSettingsBean.U_MultipleResourcesView = (string)evargs.Values.First().Value["Code"];
                                (pdcSettingsBean as UIUDOBean).LoadToForm(masterForm);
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

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            switch (cfl.ChooseFromListUID)
            {
                case "IC":
                    // DataSelectorForm is set up through static properties before OpenForm. Values
                    // persist between opens, so each case sets every property it relies on.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage ("DORBEFEN_QueryList");
                    // Each query is joined to its category. The third column, IntrnalKey, is
                    // hidden by GridVisibles but still comes back in the selected row.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection =
                        false;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage =
                        string.Empty;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                    // There are two captions for three columns. The hidden third column needs
                    // none.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions =
                        new string[]
                        {
                                Translation.GetTranslatedMessage ("DORBEFEN_QRY_Categoty"),
                                Translation.GetTranslatedMessage ("DORBEFEN_QRY_Name")
                        };
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles =
                        new bool[]
                            {true, true, false};
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(
                        cfl.ChooseFromListUID,
                        itemEvent,
                        true);
                    // Stopping the bubble keeps the standard choose-from-list from opening, so
                    // only the data selector appears.
                    SetBubbleEvent(false);
                    break;
                case "CFL_MltRsc":
                    try
                    {
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        string query = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";
                        // The query runs once and its result is discarded before the selector
                        // opens. If the table is unavailable, the error is raised here and goes to
                        // the catch below.
                        using (var rs = new QueryManager()
                        {
                            CommandText = query
                        }.Execute(string.Empty))
                        {
                        }
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = query;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection =
                            false;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage =
                            string.Empty;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions =
                            new string[]
                            {
                                Translation.GetTranslatedMessage ("CodeColumnDescription"),
                                Translation.GetTranslatedMessage ("NameColumnDescription")
                            };
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles =
                            new bool[]
                                {true, true};
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(
                            cfl.ChooseFromListUID,
                            itemEvent,
                            true);
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        // Bubbling is stopped on failure too, so the standard list stays closed
                        // before the translated plugin-not-installed error is thrown with the
                        // original message.
                        SetBubbleEvent(false);
                        throw new Exception($"{Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled")}, {ex.Message}", innerException: ex);
                    }

                    break;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This acts only when the user has just emptied tsklst. A changed, non-empty value is
            // left alone.
            if (itemEvent.ItemChanged &&
                itemEvent.ItemUID == "tsklst" &&
                string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value))
            {
                var pdcSettingsBean =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.PDCGeneralSettings) as IPDCSettings;
                (pdcSettingsBean as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                // The task list id and query name are reset together, so the form never keeps a
                // query name without a task list.
                pdcSettingsBean.U_TaskListID = -1;
                pdcSettingsBean.QueryName = "";
                (pdcSettingsBean as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            // Only the "CFL_ResCode" list with at least one selected row is handled here. Other
            // lists and empty selections do nothing.
            if (cfl.SelectedObjects != null &&
                cfl.SelectedObjects.Rows.Count > 0 &&
                cfl.ChooseFromListUID == "CFL_ResCode")
            {
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                var pdcSettingsBean =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.PDCGeneralSettings) as IPDCSettings;
                (pdcSettingsBean as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                try
                {
                    // The value is read from the first selected row only. Any failure while
                    // reading it stores an empty resource code instead of raising an error.
                    pdcSettingsBean.U_RscCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                }
                catch
                {
                    pdcSettingsBean.U_RscCode = string.Empty;
                }

                (pdcSettingsBean as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
