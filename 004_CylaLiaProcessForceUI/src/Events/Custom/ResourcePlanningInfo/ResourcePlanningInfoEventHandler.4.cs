/*
 * Handles item events on the resource planning parameter form, where each numbered row groups a
 * checkbox, a query edit box, a type combo and a field combo. Ticking the checkbox switches a row
 * from typed query text to choosing a field through the combos, and picking a type refills that
 * row's field combo from ResourcePlanningInfoForm.GetValues. Pressing item "1" outside OK mode
 * saves this form into the resource kept by FormDataHolder, then loads it onto the parent form and
 * sets that form to update mode. Each branch freezes the forms it touches and unfreezes them in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanning;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcePlanningInfo
{
    /// <summary>
    /// The event name matches the form type accepted in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_RscPlParam")]
    class ResourcePlanningInfoEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.StartsWith("IsQr"))
            {
                // Moves focus to the "hide" item before the row items' editable state is changed.
                itemEvent.CurrentForm.ActiveItem = "hide";
                itemEvent.CurrentForm.Freeze(true);
                Form form = itemEvent.CurrentForm;
                // The row number is the last character of the item UID: "IsQr3" gives "3", which
                // builds "fld3Cbx", "typCbx3" and "Qry3". Only single-character suffixes are read.
                string index = itemEvent.ItemUID.Substring(itemEvent.ItemUID.Length - 1, 1);
                CheckBox checkBox = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox;
                bool isChecked = checkBox.Checked;

                Item fldCbxItem = form.Items.Item(string.Format("fld{0}Cbx", index));
                ComboBox fldCbx = fldCbxItem.Specific as ComboBox;
                Item typCbxItem = form.Items.Item(string.Format("typCbx{0}", index));
                ComboBox typCbx = typCbxItem.Specific as ComboBox;
                Item qryItem = form.Items.Item(string.Format("Qry{0}", index));
                EditText qryEdit = qryItem.Specific as EditText;
                try
                {
                    // Checked means the row uses the combos, so the query text is cleared and
                    // locked. The -1 mode argument applies the setting to all form modes.
                    if (isChecked)
                    {
                        qryEdit.Value = "";
                        qryItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        fldCbxItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        typCbxItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    }
                    else
                    {
                        // Unchecked means the row uses free query text: the type combo is set to
                        // the empty value, the query box becomes editable and both combos are
                        // locked.
                        typCbx.SelectExclusive("", BoSearchKey.psk_ByValue);
                        typCbx.SelectExclusive("", BoSearchKey.psk_ByValue);
                        qryItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        fldCbxItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        typCbxItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    }
                }
                catch { }
                finally
                {
                    // Releases the COM wrappers taken above, whether or not the switch succeeded.
                    Memory.ReleaseComObject(typCbxItem,
                                            fldCbxItem,
                                            typCbx,
                                            fldCbx,
                                            qryEdit,
                                            qryItem,
                                            checkBox);
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.StartsWith("typCbx"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    itemEvent.CurrentForm.ActiveItem = "hide";
                    // The trimmed value of the selected type is used as the query that supplies
                    // the field list.
                    string query = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value.Trim();
                    // Remove(0, 6) strips the "typCbx" prefix and keeps the whole remainder, so
                    // "typCbx12" maps to "fld12Cbx".
                    ComboBox fldCbx = itemEvent.CurrentForm.Items.Item(string.Format("fld{0}Cbx", itemEvent.ItemUID.Remove(0, 6))).Specific as ComboBox;
                    // Clears the earlier choices first so values from a previous type are not
                    // mixed in or added twice.
                    UITools.ClearComboBox(fldCbx);
                    foreach (var item in ResourcePlanningInfoForm.GetValues(query))
                    {
                        fldCbx.ValidValues.Add(item.Key, item.Value);
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "1" only saves when the form is not in OK mode. In OK mode the press continues
            // without a save.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
            {
                // The "ParentForm" user data source holds the UID of the form whose data is
                // updated here.
                var parentForm = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentForm").Value.Trim();
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentForm);
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    form.Freeze(true);
                    // The resource is stored for this form under the key "Info". It is filled from
                    // this form and then written to the parent.
                    var resource = (FormDataHolder.GetResource(itemEvent.FormUID, "Info") as IResource);
                    ResourcePlanningInfoForm.Save(itemEvent.CurrentForm, resource);
                    ((object)resource as UIUDOBean).LoadToForm(form);
                    // Update mode marks the parent form's loaded data as changed.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the parameter form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RscPlParam";
        }
    }
}
