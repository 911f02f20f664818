/*
 * Handles data events for the item property form: before add, update and delete it builds an item
 * property object from the form's fields and cancels the operation when that object rejects it,
 * and after a load it writes the object back and refills the group and subgroup combo boxes. Each
 * handler gets a fresh object from UdoFactoryClass and fills it with LoadFromForm. Only the update
 * pair shares state: tempForm and tempUdo are set before the update and reused after it, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first. Errors are shown on the
 * status bar.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is paired with Freeze(false) in the finally block, so the form is
                // unfrozen even when loading or validation throws.
                form.Freeze(true);

                var IP = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                (IP as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false on failure, with the reason in
                // ErrorDescription. Setting the bubble event to false stops the add from going
                // ahead.
                if(!(IP as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", IP.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // An exception also stops the add, not just a failed check.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var combo = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Values are removed from the last index down so the remaining indexes stay valid.
                // With three values, indexes 2, 1 and 0 are removed in that order, leaving the
                // subgroup combo empty after an add.
                for (int i = combo.ValidValues.Count; i > 0; i--)
                {
                    combo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept for OnFormDataUpdateAfter, which reads both values without
                // getting them again.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result blocks the update, and the object's ErrorDescription is shown.
                if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is ignored, for example when a later update on the same
                // form finds that the source already exists. The Item("Load") call below then
                // reads whichever source is present.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }

            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // The flag is set only after the object's values have been written back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled with a message rather than
                // an error.
                if(!itemProperty.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", ex.Message);

                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var itemProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemProperty) as IItemProperty;
                (itemProperty as UIUDOBean).LoadFromForm(form);

                (itemProperty as UIUDOBean).LoadToForm(form);

                // The group list is filled on every load. The subgroup list depends on the group
                // code, so it is filled only when U_GrpCode is not null or empty.
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);

                if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                {
                    var subCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(itemProperty.U_GrpCode, subCombo);
                }

                // After the loaded values are written back, the form is put into OK mode, but view
                // mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form type named in the EnableEvent attribute is handled. Any other form
            // type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
