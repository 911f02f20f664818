/*
 * Handles the item property form's data events by building an item property document from the
 * form's contents and letting that document check and write back the data. The handlers for before
 * add, before update and before delete cancel the event with SetBubbleEvent(false) when the
 * document rejects the data or an exception occurs. After an add, the subgroup combo box is
 * cleared. After a load, the form and its group and subgroup combo boxes are refilled. Updating is
 * split across two events that share the tempForm and tempUdo fields, so the after-update handler
 * relies on the before-update handler having set them first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Models;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrp")]
    partial class ItemPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new record before it is added, and stops the add when the document does not
        /// accept the form's data.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it.
                // The finally block unfreezes the form even when an exception is thrown.
                form.Freeze(true);
                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPFItemProperty) as IItemProperty;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when it rejects the data, and the document's
                // ErrorDescription then holds the reason shown on the status bar.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failed check never lets the record
                // through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Errors are only reported here, and no bubble flag is set after the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ComboBox comboBox = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Values are removed from the last index down to 0, so each removal leaves the
                // lower indexes still to be removed unchanged. For example, with 3 values the
                // indexes 2, 1 and 0 are removed in that order.
                for (int i = comboBox.ValidValues.Count; i > 0; i--)
                {
                    comboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter uses them again to refill the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPFItemProperty) as IItemProperty;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // When LoadToFormBeforeUpdate returns false, the update is cancelled and the
                // document's ErrorDescription is shown.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
        /// <summary>
        /// Refills the form from the document that the before-update handler stored, and then sets
        /// the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" data source is ignored, so the refill and
                // the flag below still run.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

            // The flag is set to "1" only after the form has been refilled from the document.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPFItemProperty) as IItemProperty;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be removed. When it returns false, a
                // message about the record being used in item details is shown and the delete is
                // cancelled.
                if (!udo.CanDelete())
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
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After a record is loaded, the form is refilled from the document and the group combo box
        /// gets its list of valid values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPFItemProperty) as IItemProperty;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);
                // The subgroup list depends on the group code, so it is only filled when the
                // document has a group code.
                if (!string.IsNullOrEmpty(udo.U_GrpCode))
                {
                    ComboBox comboboxSubLot = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, comboboxSubLot);
                }
                // Any mode other than view mode is switched to OK mode after loading, and view
                // mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported, and the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only events from the "DORBEFEN_ItemPrp" form type are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Compares the form type with the same string that the EnableEvent attribute names.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
