/*
 * Handles SAP Business One form data events for the DORBEFEN_ItemPrp form by driving an item
 * property document created through UdoFactoryClass. Each Before handler reads the form into a new
 * document and checks it; on failure it shows a status bar error and cancels the action with
 * SetBubbleEvent(false). Updates are split across two calls: OnFormDataUpdateBefore stores the
 * form and document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them, so
 * it depends on the Before call having run first. After a load, the document is written back to
 * the form and the group and subgroup combo boxes are filled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the document reads from it and writes to it; the
                    // finally block unfreezes it even when an exception is caught.
                    currentForm.Freeze(true);
                    IItemProperty currentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IProdItemProperty) as IItemProperty;
                    (currentObject as UIUDOBean).LoadFromForm(currentForm);
                    // LoadToFormBeforeAdd returning false means the document rejected the add, and
                    // its ErrorDescription explains why.
                    if (!(currentObject as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", currentObject.ErrorDescription);
                        // Setting the bubble flag to false stops SAP from carrying out the add.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a failed check never lets the record
                    // through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ComboBox combo = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    // The loop walks from the last index down to zero, so removing an entry never
                    // shifts the indexes still to be removed. With three values it removes indexes
                    // 2, 1 and 0.
                    for (int i = combo.ValidValues.Count; i > 0; i--)
                    {
                        combo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                    }
                }
                catch (Exception ex)
                {
                    // Errors here are only shown, because the add has already happened and cannot
                    // be cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These fields carry the form and document over to OnFormDataUpdateAfter,
                    // which has no other way to reach them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IProdItemProperty) as IItemProperty;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                        // Cancels the update when the document rejects it.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", ex.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure of Add, such as when the "Load" data source already exists from
                    // an earlier update, is ignored, and the Item lookup below then uses the
                    // existing one.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Sets the "Load" flag to "1" after LoadToForm has written the stored document
                // back to the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    IItemProperty currentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IProdItemProperty) as IItemProperty;
                    (currentObject as UIUDOBean).LoadFromForm(currentForm);
                    // CanDelete decides whether the record may be removed; when it returns false,
                    // the delete is cancelled and a message is shown.
                    if (!currentObject.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    // The document is first filled from the form and then written back, so the
                    // form shows the values the document derives from the loaded data.
                    IItemProperty currentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IProdItemProperty) as IItemProperty;
                    (currentObject as UIUDOBean).LoadFromForm(currentForm);
                    (currentObject as UIUDOBean).LoadToForm(currentForm);
                    // The group combo is always refilled, while the subgroup combo below depends
                    // on the chosen group.
                    ItemPropertyTools.SetGroupValidValues(currentForm.Items.Item("grpCodCmb").Specific as ComboBox);

                    // When no group code is set, the subgroup combo is left as it is, because
                    // there is no group to list subgroups for.
                    if (!string.IsNullOrEmpty(currentObject.U_GrpCode))
                    {
                        ComboBox combo = currentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                        ItemPropertyTools.SetSubgroupValidValues(currentObject.U_GrpCode, combo);
                    }

                    // Writing values to the form can change its mode. Unless the form is in view
                    // mode, which is kept, it is put back into OK mode.
                    if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown but not rethrown, and the finally block still
                    // unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_ItemPrp form type are handled by this class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
