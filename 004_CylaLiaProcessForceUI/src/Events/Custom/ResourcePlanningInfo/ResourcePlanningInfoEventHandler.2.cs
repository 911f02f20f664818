/*
 * Handles item events for forms whose type is "DORBEFEN_RscPlParam"; HandleEvent admits only that
 * type, and each override then reacts to item UIDs by prefix or exact value. Clicking an "IsQr"
 * checkbox switches its row between a field/operator combo pair and a free query text box.
 * Choosing an operator in a "typCbx" combo refills that row's field combo from
 * ResourcePlanningInfoForm.GetValues. Pressing item "1" outside OK mode saves the form into the
 * IResource kept in FormDataHolder and pushes it back to the parent form.
 */
#region Usings

using System;
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;

using CylaLia.Core.DI.Reference;
using CylaLia.Core.DI.DatabaseManagement;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Mapping;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Data;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.ChooseForm;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Services;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcePlanningInfo
{
    [EnableEvent("DORBEFEN_RscPlParam")]
    class ResourcePlanningInfoEventHandler : ApplicationItemEvent
    {


        #region ApplicationItemEvent customization

        /// <summary>
        /// The row is taken from the last character of the checkbox UID: "IsQr3" gives "3", which
        /// addresses "fld3Cbx", "typCbx3" and "Qry3". Only one character is read, so "IsQr12" would
        /// address row "2".
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.StartsWith("IsQr"))
                {
                    // Focus is moved to the item named "hide" before the editability of the row's
                    // items changes.
                    itemEvent.CurrentForm.ActiveItem = "hide";
                    itemEvent.CurrentForm.Freeze(true);
                    SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                    string ItemNumber = itemEvent.ItemUID.Substring(itemEvent.ItemUID.Length - 1, 1);
                    SAPbouiCOM.CheckBox IsQueryCh = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.CheckBox;
                    bool IsQueryCond = IsQueryCh.Checked;
                    SAPbouiCOM.Item FieldItem = Form.Items.Item("fld" + ItemNumber + "Cbx");
                    SAPbouiCOM.ComboBox FieldItemCombo = FieldItem.Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.Item OperatorItem = Form.Items.Item("typCbx" + ItemNumber);
                    SAPbouiCOM.ComboBox OperatorItemCombo = OperatorItem.Specific as SAPbouiCOM.ComboBox;
                    SAPbouiCOM.Item QueryItem = Form.Items.Item("Qry" + ItemNumber);
                    SAPbouiCOM.EditText QueryItemText = QueryItem.Specific as SAPbouiCOM.EditText;
                    try
                    {
                        // When checked, the query text is cleared and locked and both combos
                        // become editable. The -1 mode argument applies each setting to all form
                        // modes.
                        if (IsQueryCond)
                        {
                            QueryItemText.Value = "";
                            QueryItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            FieldItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            OperatorItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        }
                        else
                        {
                            // When unchecked, the operator combo is reset to the empty value, the
                            // query text becomes editable and both combos are locked.
                            OperatorItemCombo.SelectExclusive("", SAPbouiCOM.BoSearchKey.psk_ByValue);
                            OperatorItemCombo.SelectExclusive("", SAPbouiCOM.BoSearchKey.psk_ByValue); QueryItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                            FieldItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                            OperatorItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs whether the toggle succeeded or not. The inner catch discards any
                        // UI error, so the COM wrappers are still released and the form is always
                        // unfrozen.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { OperatorItem, FieldItem, OperatorItemCombo, FieldItemCombo, QueryItemText, QueryItem, IsQueryCh });
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Remove(0, 6) strips the "typCbx" prefix, so "typCbx3" maps to "fld3Cbx". Unlike the
        /// click handler, a suffix of several characters works here.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.StartsWith("typCbx"))
                {
                    itemEvent.CurrentForm.Freeze(true);
                    try
                    {
                        itemEvent.CurrentForm.ActiveItem = "hide";
                        string OperatorString = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value.Trim();
                        SAPbouiCOM.ComboBox combobox = itemEvent.CurrentForm.Items.Item("fld" + itemEvent.ItemUID.Remove(0, 6) + "Cbx").Specific as SAPbouiCOM.ComboBox;
                        // Existing valid values are removed first, so choosing another operator
                        // replaces the field options instead of appending to them.
                        UITools.ClearComboBox(combobox);
                        foreach (KeyValuePair<string, string> pair in ResourcePlanningInfoForm.GetValues(OperatorString))
                            combobox.ValidValues.Add(pair.Key, pair.Value);

                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
                // The base handler is called for every combo selection on the form, not only for
                // operator combos.
                base.OnComboSelectAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // In OK mode nothing was edited, so the save and the parent update are skipped.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    // The parent is found through the UID stored in the "ParentForm" user data
                    // source of this form.
                    string parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentForm").Value.Trim();
                    SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        parentForm.Freeze(true);
                        // The resource is looked up by this form's UID and the key "Info". Save
                        // writes the form's values into it, and LoadToForm then shows it on the
                        // parent.
                        IResource Info = FormDataHolder.GetResource(itemEvent.FormUID, "Info") as CylaLia.ProcessForce.API.Documents.Resource.IResource;
                        ResourcePlanningInfoForm.Save(itemEvent.CurrentForm, Info);
                        Info.LoadToForm(parentForm);
                        // Update mode only marks the parent as changed; the resource is not saved
                        // to the database here.
                        parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        // Both forms are unfrozen even if saving throws, and the exception is then
                        // rethrown to the caller.
                        itemEvent.CurrentForm.Freeze(false);
                        parentForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns whether this handler applies, judged only by the form type of the event.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_RscPlParam" are handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_RscPlParam";
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

    }
}
