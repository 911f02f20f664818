/*
 * Handles item events for the resource planning parameter form. Toggling a row's checkbox switches
 * which of that row's controls can be edited, and picking a type in a row's type combo refills
 * that row's field combo. Pressing item "1" outside OK mode writes the form into a resource object
 * and loads it onto the parent form. Controls in a row are matched by a shared suffix in their
 * item IDs. HandleEvent limits handling to one form type, and each handler freezes the form while
 * changing controls and unfreezes it in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcePlanningInfo
{
    [EnableEvent("DORBEFEN_RscPlParam")]
    class ResourcePlanningInfoEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the last character of the clicked ID is kept as the row suffix, so "IsQr3"
                // pairs with "fld3Cbx", "typCbx3" and "Qry3".
                if (itemEvent.ItemUID.StartsWith("IsQr"))
                {
                    // Focus moves to the "hide" item so that none of the row's controls holds
                    // focus while its editability changes.
                    itemEvent.CurrentForm.ActiveItem = "hide";
                    itemEvent.CurrentForm.Freeze(true);
                    Form form = itemEvent.CurrentForm;
                    string number = itemEvent.ItemUID.Substring(itemEvent.ItemUID.Length - 1, 1);
                    var IsQrCbx = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox;
                    bool isQr = IsQrCbx.Checked;
                    var fieldCBXItm = form.Items.Item(string.Format("fld{0}Cbx", number));
                    var fieldCBX = fieldCBXItm.Specific as ComboBox;

                    var typCbxItm = form.Items.Item(string.Format("typCbx{0}", number));
                    var typCbx = typCbxItm.Specific as ComboBox;
                    var qrnrItm = form.Items.Item(string.Format("Qry{0}", number));
                    var qrnr = qrnrItm.Specific as EditText;
                    try
                    {
                        // When checked, the query box is cleared and locked, and the field and
                        // type combos become editable. When unchecked, this is reversed. The -1
                        // applies the attribute to all form modes.
                        if (isQr)
                        {
                            qrnr.Value = "";
                            qrnrItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            fieldCBXItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            typCbxItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        }
                        else
                        {
                            // Selecting the empty value clears the type combo's current choice.
                            // The field combo's entries are left as they are.
                            typCbx.SelectExclusive("", BoSearchKey.psk_ByValue);
                            typCbx.SelectExclusive("", BoSearchKey.psk_ByValue);
                            qrnrItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            fieldCBXItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            typCbxItm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // The COM wrappers are released and the form is unfrozen even when the
                        // toggle throws, because errors inside it are swallowed.
                        Memory.ReleaseComObject(typCbxItm, fieldCBXItm, typCbx, fieldCBX, qrnr, qrnrItm, IsQrCbx);
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Type combos are named "typCbx" plus the row suffix. Removing the first six
                // characters leaves the suffix, so "typCbx3" gives "3" and the combo "fld3Cbx".
                if (itemEvent.ItemUID.StartsWith("typCbx"))
                {
                    itemEvent.CurrentForm.Freeze(true);
                    try
                    {
                        itemEvent.CurrentForm.ActiveItem = "hide";
                        var cbx = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox;
                        var seleced = cbx.Selected.Value.Trim();

                        var cbf = itemEvent.CurrentForm.Items.Item(string.Format("fld{0}Cbx", itemEvent.ItemUID.Remove(0, 6))).Specific as ComboBox;

                        // Old entries are removed first so the field list holds only the values
                        // returned for the newly selected type.
                        cbf.ClearComboBox();
                        foreach (var item in ResourcePlanningInfoForm.GetValues(seleced))
                        {
                            cbf.ValidValues.Add(item.Key, item.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
                base.OnComboSelectAfter(FormUID, ref itemEvent);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "1" is handled only when the form is not in OK mode, so an unchanged form
                // saves nothing.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                {
                    // The parent form's UID is read from the "ParentForm" user data source and
                    // used to look up that form.
                    string parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentForm").Value.Trim();
                    SAPbouiCOM.Form parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID);

                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        parentForm.Freeze(true);
                        // The resource is stored under this form's UID and the key "Info". Save
                        // copies the form's values into it, LoadToForm pushes it onto the parent,
                        // and the parent is then set to update mode.
                        IResource resource = FormDataHolder.GetResource(itemEvent.FormUID, "Info") as IResource;
                        ResourcePlanningInfoForm.Save(itemEvent.CurrentForm, resource);
                        (resource as UIUDOBean).LoadToForm(parentForm);
                        parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        // Both forms are unfrozen even if Save fails, and the exception is then
                        // rethrown by the outer catch.
                        itemEvent.CurrentForm.Freeze(false);
                        parentForm.Freeze(false);
                    }
                }
                base.OnItemPressedBefore(FormUID, ref itemEvent);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The form type checked here is the same ID as the one in the EnableEvent
                // attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_RscPlParam";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
