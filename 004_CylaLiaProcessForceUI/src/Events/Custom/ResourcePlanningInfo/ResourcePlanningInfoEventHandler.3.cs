/*
 * Handles item events for forms whose type is "DORBEFEN_RscPlParam", which HandleEvent checks. A
 * checkbox per row switches that row between a query text field and a pair of type and field combo
 * boxes. Choosing a type refills the matching field combo. Pressing item "1" outside OK mode
 * writes the form into the resource held for it, loads that resource into the parent form and sets
 * the parent to update mode.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcePlanningInfo
{
    [EnableEvent("DORBEFEN_RscPlParam")]
    internal class ResourcePlanningInfoEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Each row's controls share the checkbox's last character, so "IsQr2" works with
            // "fld2Cbx", "typCbx2" and "Qry2".
            if (itemEvent.ItemUID.StartsWith("IsQr"))
            {
                // Focus moves to the item "hide" before the editable states of this row's items
                // are changed.
                itemEvent.CurrentForm.ActiveItem = "hide";
                itemEvent.CurrentForm.Freeze(true);
                var frm = itemEvent.CurrentForm;
                var suffix = itemEvent.ItemUID.Substring(itemEvent.ItemUID.Length - 1, 1);
                var IsQrManuCbx = (frm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.CheckBox);
                var manu = IsQrManuCbx.Checked;
                var fldInfo = frm.Items.Item($"fld{suffix}Cbx");
                var fldCbx = fldInfo.Specific as SAPbouiCOM.ComboBox;
                var typInfo = frm.Items.Item($"typCbx{suffix}");
                var typCbx = typInfo.Specific as SAPbouiCOM.ComboBox;
                var qryInfo = frm.Items.Item($"Qry{suffix}");
                var qryEdt = qryInfo.Specific as SAPbouiCOM.EditText;
                try
                {
                    // When checked, the query is emptied and locked, and the type and field combos
                    // are unlocked. A mode mask of -1 applies each rule in every form mode.
                    if (manu)
                    {
                        qryEdt.Value = "";
                        qryInfo.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        fldInfo.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        typInfo.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                    }
                    else
                    {
                        // When unchecked, the type combo is cleared by selecting the empty value,
                        // the query is unlocked and both combos are locked.
                        typCbx.SelectExclusive("", SAPbouiCOM.BoSearchKey.psk_ByValue);
                        typCbx.SelectExclusive("", SAPbouiCOM.BoSearchKey.psk_ByValue);
                        qryInfo.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        fldInfo.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        typInfo.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }
                }
                catch
                { }
                finally
                {
                    // Releases the COM wrappers fetched above and unfreezes the form, even after a
                    // failure.
                    Memory.ReleaseComObject(typInfo,fldInfo,typCbx,fldCbx,qryEdt,qryInfo,IsQrManuCbx);
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }



        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID.StartsWith("typCbx"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    itemEvent.CurrentForm.ActiveItem = "hide";
                    var selected = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value.Trim();
                    // Removing the six characters "typCbx" leaves the row suffix, so "typCbx2"
                    // targets "fld2Cbx".
                    var fldCbx = itemEvent.CurrentForm.Items.Item($"fld{itemEvent.ItemUID.Remove(0,6)}Cbx").Specific as SAPbouiCOM.ComboBox;
                    // The field combo is emptied first, so only the values for the newly selected
                    // type remain.
                    CylaLia.Core.UI.Tools.UITools.ClearComboBox(fldCbx);
                    foreach (var value in ResourcePlanningInfoForm.GetValues(selected))
                    {
                        fldCbx.ValidValues.Add(value.Key, value.Value);
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

            }
            // The base handler runs for every combo selection, not only the type combos.
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when item "1" is pressed and the form is not in OK mode, so an unchanged
            // form is not saved.
            if (itemEvent.ItemUID =="1" && itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                // The parent form's UID comes from the "ParentForm" user data source. The lookup
                // happens before the try, so a failure here leaves neither form frozen.
                var parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentForm").Value.Trim();
                var parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID);
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    parentForm.Freeze(true);
                    // The resource for this form is fetched under the key "Info", filled from this
                    // form, then loaded back into the parent form.
                    var resource = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.FormUID, "Info") as IResource;
                    ResourcePlanningInfoForm.Save(itemEvent.CurrentForm,resource);
                    (resource as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(parentForm);
                    // Update mode marks the parent form as changed.
                    parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                    parentForm.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscPlParam";
        }
    }
}
