/*
 * Handles data events on the item property form. Before add, update and delete, it builds an item
 * property document from the form and cancels the action with SetBubbleEvent(false) if the
 * document rejects it. After a load, it refills the form and its group and subgroup combo boxes.
 * Update runs in two steps that share tempForm and tempUdo: the before handler stores them and the
 * after handler reloads the form from that same document. HandleEvent limits all of this to forms
 * whose FormTypeEx is "DORBEFEN_ItemPrp", and errors are shown on the status bar.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    using BoDataType = SAPbouiCOM.BoDataType;

    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze stops redrawing while the form is read and rewritten, and the finally
                // block unfreezes it even if an exception is thrown.
                tempForm.Freeze(true);
                IItemProperty tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the document refused the form data, so its ErrorDescription
                // is shown and the add is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var subLNoCmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Clears the subgroup combo after a successful add, removing from the last index
                // down. With 3 values it removes indexes 2, 1 and 0, so each removal leaves the
                // remaining indexes unchanged.
                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                {
                    subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both values are stored on the instance rather than in locals so that
                // OnFormDataUpdateAfter can reuse this form and this document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the one-digit "Load" data source is ignored, so the
                // Item lookup below works as long as the source exists from this call or an
                // earlier update.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // The flag is set only after LoadToForm has refilled the form from the document kept
            // by the before handler.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemProperty tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false CanDelete blocks the delete with a plain message naming item details,
                // not an error text from the document.
                if (!tempUdo.CanDelete())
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemProperty tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Group values are always reloaded, but subgroup values only when the loaded
                // document has a group code, since the subgroup list is built for that group.
                ItemPropertyTools.SetGroupValidValues(tempForm.Items.Item("grpCodCmb").Specific as ComboBox);
                if (!string.IsNullOrEmpty(tempUdo.U_GrpCode))
                {
                    var cmb = tempForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(tempUdo.U_GrpCode, cmb);
                }
                // After loading, a form that is not in view mode is put in OK mode, so the freshly
                // loaded data does not count as unsaved changes.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches the code in the EnableEvent
            // attribute are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
