/*
 * Handles data events on item property forms by copying the form into an item property document
 * and using it to check or refill the form. Before add, update and delete, the handler validates
 * the document or checks CanDelete, then cancels the event with a status bar message on failure or
 * exception. After load, it writes the document back to the form and fills the group and subgroup
 * combos. After add, it empties the subgroup combo. The update handlers share the fields tempForm
 * and tempUdo, so the before handler must run before the after handler.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// LoadToFormBeforeAdd decides whether the add may go on. A false result or any exception
        /// cancels the add through SetBubbleEvent(false), and the finally block unfreezes the form
        /// on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                ((object)tempUdo as UIUDOBean).LoadFromForm(form);

                if (!((object)tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", e.Message);
                this.SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);

            try
            {
                var cmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Values are removed from the last index down to zero, so no removal shifts an
                // index still to be removed. For example, with three values the loop removes index
                // 2, then 1, then 0. With an empty combo the loop does not run.
                for (int i = cmb.ValidValues.Count; i > 0; i--)
                {
                    cmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (Exception e)
            {
                // Add errors are only shown here. The record was already added, so nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", e.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {
                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter reads them. That handler only works after this one has run
                // for the same update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo =  UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                ((object)tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Unlike the add and delete handlers, this one does not freeze the form while it
                // validates.
                if (!((object)tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", e.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            try
            {
                // Any exception from adding the "Load" source is swallowed. If a source with that
                // name already exists from an earlier update, the handler still reloads the form
                // and sets the value below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            ((object)tempUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                ((object)tempUdo as UIUDOBean).LoadFromForm(form);

                // If CanDelete refuses, the handler shows a message that the object is used in
                // item details and cancels the delete. An exception cancels it as well.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", e.Message);
                this.SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            var form = businessObjectInfo.CurrentForm;

            try 
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                ((object)tempUdo as UIUDOBean).LoadFromForm(form);
                ((object)tempUdo as UIUDOBean).LoadToForm(form);

                // The group list is refilled on every load. The subgroup list is filled only when
                // the loaded document has a group code, so a property without a group leaves the
                // subgroup combo unchanged.
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);

                if (!string.IsNullOrEmpty(tempUdo.U_GrpCode))
                {
                    var cmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(tempUdo.U_GrpCode, cmb);
                }

                // After the data has been written into the controls, an editable form is put into
                // OK mode. A form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are only reported, because an after-event has nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", e.Message);
            }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemPrp" are handled, matching the form type in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
