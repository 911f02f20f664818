/*
 * Validates item property documents before add, update and delete on forms of type
 * "DORBEFEN_ItemPrp", and refreshes the form after add, update and load. Each handler builds an
 * item property document through the factory and fills it from the form with LoadFromForm. It then
 * either lets the document check itself before the action or reloads the form from it afterward. A
 * failed check or an exception shows a status-bar message, and in the before handlers
 * SetBubbleEvent(false) cancels the action. Update-before stores the form and document in
 * class-level fields that update-after reads, so update-after relies on update-before having run
 * first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while the document reads and writes its
                // items; the finally block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                IItemProperty tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dDocument_ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // When the document's pre-add step returns false, its ErrorDescription is shown
                // and bubbling is turned off, which stops the add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", (tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                ComboBox subLNoCombo = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Removes valid values from the last index down so each removal leaves the lower
                // indices unchanged; with three values, indices 2, 1 and 0 are removed in that
                // order, leaving the subgroup combo empty after the add.
                for (int i = subLNoCombo.ValidValues.Count; i > 0; i--)
                    subLNoCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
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
                // These assignments go to class-level fields, not locals, so that
                // OnFormDataUpdateAfter can reuse the same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dDocument_ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", (tempUdo).ErrorDescription);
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
                // Any exception from Add is ignored, so the reload below still runs when the
                // "Load" source cannot be added, such as on a later update of the same form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Sets the "Load" user data source to "1" after the form has been refilled from the
            // document.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemProperty tmpUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dDocument_ItemProperty) as IItemProperty;
                (tmpUDO as UIUDOBean).LoadFromForm(tempForm);
                // CanDelete decides whether the item property may be removed; the message shown
                // when it returns false refers to the property's use in item details.
                if (!tmpUDO.CanDelete())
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemProperty tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dDocument_ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The group combo is refilled on every load, while the subgroup combo is filled
                // only when the loaded document has a group code, since its values depend on that
                // code.
                ItemPropertyTools.SetGroupValidValues(tempForm.Items.Item("grpCodCmb").Specific as ComboBox);
                if (!string.IsNullOrEmpty(tempUdo.U_GrpCode))
                {
                    ComboBox subLNoCombo = tempForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(tempUdo.U_GrpCode, subLNoCombo);
                }
                // Moves the form to OK mode after the reload, unless it is in view mode, which is
                // left unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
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
            // Only events from forms of type "DORBEFEN_ItemPrp" are handled; the match is exact
            // and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
