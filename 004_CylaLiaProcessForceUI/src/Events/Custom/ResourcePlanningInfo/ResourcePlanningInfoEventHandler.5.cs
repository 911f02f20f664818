/*
 * Drives the "DORBEFEN_RscPlParam" planning parameter form, whose rows are items sharing an index
 * suffix: an "IsQr" check box, a "typCbx" type combo, a "fld…Cbx" field combo and a "Qry" text
 * box. Ticking the check box switches a row from query text to combo selection. Choosing a type
 * refills that row's field combo from ResourcePlanningInfoForm.GetValues. Pressing item "1"
 * outside OK mode saves the form into the resource held in FormDataHolder and pushes it to the
 * parent form.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;
using System;
using System.Collections.Generic;
using SBOApp = CylaLia.Core.Connection.ConnectionHolder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcePlanningInfo
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscPlParam")]
    class ResourcePlanningInfoEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.StartsWith("IsQr"))
            {
                // Focus moves to the "hide" item first, so none of the row's items is active while
                // their editable state changes.
                itemEvent.CurrentForm.ActiveItem = "hide";
                itemEvent.CurrentForm.Freeze(true);
                var pForm = itemEvent.CurrentForm;
                // Only the last character is taken as the row index, so "IsQr3" maps to "fld3Cbx",
                // "typCbx3" and "Qry3", and a suffix of "12" gives "2".
                var idx = itemEvent.ItemUID.Substring(itemEvent.ItemUID.Length - 1, 1);
                var isQryCheckBox = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.CheckBox;
                var isChecked = isQryCheckBox.Checked;

                var fieldCbxItem = pForm.Items.Item($"fld{idx}Cbx");
                var fieldCbx = fieldCbxItem.Specific as SAPbouiCOM.ComboBox;

                var typeCbxItem = pForm.Items.Item($"typCbx{idx}");
                var typeCbx = typeCbxItem.Specific as SAPbouiCOM.ComboBox;

                var queryItem = pForm.Items.Item($"Qry{idx}");
                var query = queryItem.Specific as SAPbouiCOM.EditText;
                try
                {
                    // When checked, the query text is cleared and locked and both combos become
                    // editable. When unchecked, the type combo is set to the empty value, the
                    // query becomes editable and both combos are locked.
                    if (isChecked)
                    {
                        query.Value = "";
                        queryItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        fieldCbxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        typeCbxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                    }
                    else
                    {
                        typeCbx.SelectExclusive("", SAPbouiCOM.BoSearchKey.psk_ByValue);
                        typeCbx.SelectExclusive("", SAPbouiCOM.BoSearchKey.psk_ByValue);

                        queryItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        fieldCbxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        typeCbxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }
                    return;
                }
                catch (Exception) { }
                finally
                {
                    // Exceptions in the try are discarded. This finally block releases the COM
                    // wrappers and unfreezes the form, also after the return.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(typeCbxItem, fieldCbxItem, typeCbx, fieldCbx, query, queryItem, isQryCheckBox);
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
                    var comboBox = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox;
                    var selected = comboBox.Selected.Value.Trim();
                    // Remove(0, 6) strips "typCbx", so "typCbx3" targets "fld3Cbx"; unlike the
                    // click handler, the whole remaining suffix is used.
                    var headerComboBox = itemEvent.CurrentForm.Items.Item($"fld{itemEvent.ItemUID.Remove(0, 6)}Cbx").Specific as SAPbouiCOM.ComboBox;
                    CylaLia.Core.UI.Tools.UITools.ClearComboBox(headerComboBox);
                    foreach (var val in Forms.Custom.ResourcePlanningInfo.ResourcePlanningInfoForm.GetValues(selected))
                    {
                        headerComboBox.ValidValues.Add(val.Key, val.Value);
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
            if (itemEvent.ItemUID != "1" || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) return;
            // The parent form's UID is kept in the "ParentForm" user data source, and Forms.Item
            // runs before the try, so a missing parent stops here before any freeze.
            string formUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentForm").Value.Trim();

            var parentForm = SBOApp.Application.Forms.Item(formUID);
            try
            {
                itemEvent.CurrentForm.Freeze(true);
                parentForm.Freeze(true);
                // The resource stored under "Info" for this form is changed by Save and then
                // written into the parent form. The parent is put in update mode, so the change
                // must still be saved there.
                var resource = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.FormUID, "Info") as IResource;
                Forms.Custom.ResourcePlanningInfo.ResourcePlanningInfoForm.Save(itemEvent.CurrentForm, resource);
                (resource as API.Core.UIUDOBean).LoadToForm(parentForm);
                parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                return;
            }
            finally
            {
                itemEvent.CurrentForm.Freeze(false);
                parentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscPlParam";
        }
    }
}
