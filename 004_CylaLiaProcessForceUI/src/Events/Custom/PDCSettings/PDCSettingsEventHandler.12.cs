/*
 * Handles item events for forms of type "DORBEFEN_PDCSettings". It resizes the form from a layout
 * file, and it enables the resource code field according to the default schedule combo. It also
 * fills in the task list query and the resource code. Each value change follows one pattern:
 * create an IPDCSettings document, load it from the form, set fields, then load it back into the
 * form. The "IC" list is replaced by a shared data selector, which is set up through static
 * properties; the chosen query comes back through OnDataSelectionAfter.
 */
using System.Linq;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    internal class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler() : base()
        {
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is resolved against the process's current directory, not the
            // assembly location, so it depends on where the application was started.
            this.formresizer = new FormResizeInfo(string.Format("{0}\\UI\\Forms\\Custom\\PDCSettings\\DORBEFEN_PDCSettingsForm.xml", System.Environment.CurrentDirectory));
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;

            form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
            {
                this.formresizer.Resize(ref form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool BubbleEvent;

            // Returns true only for events whose form type is exactly "DORBEFEN_PDCSettings"; an
            // event from any other form type yields false.
            BubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
            return BubbleEvent;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "dftSchCbx")
            {
                Form form;
                Item item;
                ComboBox combo;
                Item item2;

                form = itemEvent.CurrentForm;
                item = form.Items.Item("dftSchCbx");
                combo = (ComboBox)item.Specific;
                item2 = form.Items.Item("rscCodeTxB");
                // The value is trimmed, so " R" also enables the resource code box; any other
                // value, including blank, disables it.
                if (combo.Value.Trim() == "R")
                {
                    item2.Enabled = true;
                    return;
                }
                item2.Enabled = false;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            bool SgettingQueryDetail;
            Form form;
            IPDCSettings pdc;

            // Events from other master forms and selections with null Values are ignored.
            if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
            {
                SgettingQueryDetail = false;
                // An empty selection means the task list is being cleared rather than set.
                if (evargs.Values.Count == 0)
                {
                    SgettingQueryDetail = true;
                }
                try
                {
                    form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                    // Switches OK mode to update mode before the fields are overwritten, so the
                    // form counts as changed.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    pdc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PDCSetting) as IPDCSettings;
                    ((object)pdc as UIUDOBean).LoadFromForm(form);
                    if (SgettingQueryDetail)
                    {
                        // A task list ID of -1 together with an empty query name marks that no
                        // task list is assigned.
                        pdc.U_TaskListID = -1;
                        pdc.QueryName = "";
                    }
                    else
                    {
                        // Only the first selected row is used. The keys "IntrnalKey" and "QName"
                        // match columns of the query set in OnChooseFromListBefore, and the casts
                        // throw if the stored types differ.
                        pdc.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                        pdc.QueryName = (string)evargs.Values.First().Value["QName"];
                    }

                    ((object)pdc as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Rethrows with the same message and keeps the original exception as the inner
                    // exception.
                    throw new System.Exception(ex.Message, ex);
                }
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent Scfl_event;

            Scfl_event = itemEvent.CFL_Event;
            // Only the "IC" list is redirected; other choose-from-lists run normally.
            if (Scfl_event.ChooseFromListUID == "IC")
            {
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                // Lists user queries joined to their categories, returning category name, query
                // name and internal key.
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
            from ouqr t0
            inner
            join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
                // Records the calling form's UID; OnDataSelectionAfter later finds the form
                // through evargs.MasterFormUID.
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;

                // There are two captions for three columns; the internal key is the third column
                // and is hidden by GridVisibles.
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] {
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")
                    };

                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] {
                    true,
                    true,
                    false
                };

                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(Scfl_event.ChooseFromListUID, itemEvent, true);

                // Cancels the standard choose-from-list so that only the data selector is shown.
                base.SetBubbleEvent(false);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only when the "tsklst" value actually changed.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst")
            {
                EditText edt = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText;
                // Clearing the field by hand resets the task list the same way an empty selection
                // does.
                if (string.IsNullOrEmpty(edt.Value))
                {
                    var pdc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PDCSetting) as IPDCSettings;
                    ((object)pdc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    pdc.U_TaskListID = -1;
                    pdc.QueryName = "";
                    ((object)pdc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Requires at least one selected row from "CFL_ResCode"; other lists and empty
            // selections do nothing.
            if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0 && itemEvent.CFL_Event.ChooseFromListUID == "CFL_ResCode")
            {
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                IPDCSettings pdcDocument = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PDCSetting) as IPDCSettings;

                ((object)pdcDocument as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                try
                {
                    // Takes U_RscCode from the first selected row; if reading it throws, the code
                    // is set to empty instead.
                    pdcDocument.U_RscCode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                }
                catch
                {
                    pdcDocument.U_RscCode = string.Empty;
                }


                ((object)pdcDocument as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
