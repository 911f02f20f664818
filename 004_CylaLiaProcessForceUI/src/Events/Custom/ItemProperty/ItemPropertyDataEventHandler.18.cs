/*
 * Validates and syncs item property documents around the form's add, update, delete and load
 * events. Each before handler loads a new document from the form and asks it to validate. A false
 * result or an exception shows a translated error and sets bubble to false, which cancels the
 * operation. An update spans two events: the before handler keeps the form and document in
 * tempForm and tempUdo, and the after handler reuses them to write the document back. The after
 * handler therefore needs the before handler to have run first. Loading also refills the group and
 * subgroup combo boxes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(
                    ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is undone in finally, including the early return when validation
                // passes.
                currentForm.Freeze(true);
                IItemProperty Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (Doc as UIUDOBean).LoadFromForm(currentForm);
                // LoadToFormBeforeAdd returns true when the add may go ahead. On false, the
                // document's own ErrorDescription is shown.
                if ((Doc as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    return;
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", (object)Doc.ErrorDescription);
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", (object)ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a successful add and empties the subgroup combo. Errors are only shown
        /// because the add has already happened.
        /// </summary>
        public override void OnFormDataAddAfter(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ComboBox specific = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Removes from the last index down. With 3 values it removes index 2, then 1, then
                // 0, so each removal leaves the indexes still to be removed valid.
                for (int index = specific.ValidValues.Count; index > 0; --index)
                    specific.ValidValues.Remove(index - 1, BoSearchKey.psk_Index);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", (object)ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields so OnFormDataUpdateAfter can reuse this form and document.
                // Unlike add and delete, the form is not frozen here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On true the update proceeds and tempUdo stays set for the after handler.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    return;
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", (object)tempUdo.ErrorDescription);
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", (object)ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the one-character Load data source. Any exception from Add, such as when
                // an earlier update already created it, is ignored so the source is reused.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // LoadToForm runs outside any try, so an exception there propagates and this flag is
            // not set.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            // Deletion is blocked when the document reports it cannot be deleted. That case shows
            // a plain message, while exceptions show the delete error.
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IItemProperty Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (Doc as UIUDOBean).LoadFromForm(currentForm);
                // CanDelete runs on a document rebuilt from the current form.
                if (Doc.CanDelete())
                    return;
                StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", (object)ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the document from the loaded form and writes it straight back to the form. Then
        /// it fills the group combo and, if a group code is set, the subgroup combo for that group.
        /// </summary>
        public override void OnFormDataLoadAfter(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IItemProperty Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                (Doc as UIUDOBean).LoadFromForm(currentForm);
                (Doc as UIUDOBean).LoadToForm(currentForm);
                ItemPropertyTools.SetGroupValidValues(currentForm.Items.Item("grpCodCmb").Specific as ComboBox);
                // Without a group code the subgroup combo is left as it was.
                if (!string.IsNullOrEmpty(Doc.U_GrpCode))
                {
                    ComboBox specific = currentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(Doc.U_GrpCode, specific);
                }
                // Puts the form into OK mode after these writes unless it is in view mode.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Errors are only shown; the load is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", (object)ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_ItemPrp form type reach this handler's methods.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
    }
}
