/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ItemPrp, using an item property
 * document from UdoFactoryClass that is filled from the form's fields. The add, update and delete
 * before-events check that document and cancel the operation with SetBubbleEvent(false) and a
 * status-bar message when a check fails or throws. Update is split across two events that share
 * the fields tempForm and tempUdo: OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter
 * reads them, so the before call must run first. Load and add-after events refresh the group and
 * sub-lot combo boxes.
 */
using System;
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
    partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the document reads it, and the
                    // finally block unfreezes it even when loading or validation throws.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                    (udo as UIUDOBean).LoadFromForm(form);

                    // A false result means validation failed, and the document's ErrorDescription
                    // holds the reason shown to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", udo.ErrorDescription);
                        // Cancelling the bubble stops the add, so nothing is saved for this form.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so an error from reading CurrentForm, before the
                // inner try starts, reaches the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ComboBox subLotCombo = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Removal runs from the last index down so the indices still to be removed stay
                // valid; with three values it removes index 2, then 1, then 0.
                for (int i = subLotCombo.ValidValues.Count; i > 0; i--)
                {
                    subLotCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (Exception e)
            {
                // A failure here is only reported, because the add has already happened and cannot
                // be cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", e.Message);
            }
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                // The form and the document built below are kept in fields because
                // OnFormDataUpdateAfter needs the same instances once the update is done.
                tempForm = form;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from adding the "Load" source is ignored, so a later update on
                    // the same form, where the source may already exist, still reaches LoadToForm.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // "Load" is set to "1" only after LoadToForm has written the document back into
                // the form.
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
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                    (udo as UIUDOBean).LoadFromForm(form);

                    // The document decides whether deletion is allowed. When it refuses, a plain
                    // message is shown instead of an error and the delete is cancelled.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayMessage(
                            "DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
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
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                    // The group combo is refilled on every load, but the sub-lot combo is filled
                    // only when the loaded record has a non-empty U_GrpCode.
                    ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);
                    if (!string.IsNullOrEmpty(udo.U_GrpCode))
                    {
                        ComboBox subLotCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, subLotCombo);
                    }

                    // After LoadToForm writes values, the form is set to OK mode, unless it is in
                    // view mode, which is kept.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are only shown, because this after-event does not cancel the
                    // load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler only takes events from forms of type DORBEFEN_ItemPrp.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type must match exactly, with the same case, for the event to be handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
