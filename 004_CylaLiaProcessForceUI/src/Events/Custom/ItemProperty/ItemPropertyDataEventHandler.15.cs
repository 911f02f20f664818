/*
 * Handles SAP Business One data events for one form type, sending add, update, delete and load
 * through an item property document built by UdoFactoryClass. Each before-handler loads the
 * document from the form and asks it to validate; on failure it shows a status-bar error and calls
 * SetBubbleEvent(false) to cancel the operation. Update is split in two: OnFormDataUpdateBefore
 * stores the form and document in fields that OnFormDataUpdateAfter reads, so the after-handler
 * needs the before-handler to have run first.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Design;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Either a false result from LoadToFormBeforeAdd or any exception blocks the add, with the
        /// document's ErrorDescription or the exception message shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes form items, and the
                // finally block unfreezes the form even when an exception is thrown.
                form.Freeze(true);
                IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                document.LoadFromForm(form);
                if (!document.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", document.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful add, every valid value is removed from the subgroup combo box, and an
        /// error is only reported, since the add has already happened.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ComboBox subLNoCmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Removing from the last index down keeps the indices of the remaining entries
                // valid; with 3 values it removes index 2, then 1, then 0.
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

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter.
        /// </summary>
        IItemProperty tempUdo;
        Form tempForm;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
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
                // Any exception from Add, such as the source already existing after an earlier
                // update, is swallowed so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Writes the document captured before the update back into the form that was stored
            // alongside it.
            tempUdo.LoadToForm(tempForm);

            // The "Load" data source is set to "1" only after the form has been refilled.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                document.LoadFromForm(form);
                // When CanDelete is false, an informational message is shown and the delete is
                // cancelled.
                if (!document.CanDelete())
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
        /// Refills the form after a record loads: the document round-trips through the form, the
        /// group combo is refilled, and subgroup values are filled only when U_GrpCode is
        /// non-empty.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                document.LoadFromForm(form);
                document.LoadToForm(form);
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);
                if (!string.IsNullOrEmpty(document.U_GrpCode))
                {
                    ComboBox subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(document.U_GrpCode, subLNoCmb);
                }

                // The form is set to OK mode unless it is in view mode, which is left unchanged;
                // errors here are reported but do not cancel the load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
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
            // The handler applies only when FormTypeEx equals this exact, case-sensitive form
            // type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
