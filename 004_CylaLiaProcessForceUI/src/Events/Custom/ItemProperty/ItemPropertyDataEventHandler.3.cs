/*
 * Handles SAP Business One data events for the item property form. Before add, update and delete,
 * it builds an item property document from the form and checks it; a failed check or an exception
 * shows a status-bar error and cancels the action with SetBubbleEvent(false). Update-before saves
 * the form and document in the tempForm and tempUdo fields. Update-after reads those fields to
 * reload the form and set the "Load" user data source, so it relies on update-before having run
 * first. Load-after refreshes the form from the document, refills the group and subgroup combos,
 * and switches to OK mode unless the form is in view mode.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;

using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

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
            // The form is taken before the try so the finally block can unfreeze it even when a
            // later step throws.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                // A new document is filled from the form's current values. LoadToFormBeforeAdd
                // returns false when the add must be blocked, and the reason is then in
                // ErrorDescription.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);



                if (!((udo as UIUDOBean).LoadToFormBeforeAdd(form)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", udo.ErrorDescription);
                    // Stops the add from going on, so nothing is saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", exception.Message);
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
                var suOiidCmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Removes entries by index from the end, so the indices still to be removed stay
                // valid. With three values, indices 2, 1 and 0 are removed in that order, which
                // leaves the subgroup combo empty after a successful add.
                for (var i = suOiidCmb.ValidValues.Count; i > 0; i--)
                    suOiidCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", exception.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields because OnFormDataUpdateAfter uses this same form and document
                // and has no other way to reach them.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", exception.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The empty catch ignores a failed Add, for example when "Load" already exists from an
            // earlier update, so the Item lookup below can find it either way.
            try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
            catch (Exception) { }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Set only after LoadToForm has written the document back into the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);

                // The document decides whether deletion is allowed. When it refuses, an
                // informational message is shown and the delete is cancelled.
                if (udo.CanDelete() == false)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", exception.Message);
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
                // The document is read from the loaded form and written back to it, which applies
                // any values the document sets when loading.
                var item = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TItemProperty) as IItemProperty;
                (item as UIUDOBean).LoadFromForm(form);
                (item as UIUDOBean).LoadToForm(form);

                // The group list is refilled on every load. Subgroups are filled only when a group
                // code is set, because they are chosen by that group.
                ItemPropertyTools.SetGroupValidValues((form.Items.Item("grpCodCmb").Specific as ComboBox));

                if (!string.IsNullOrEmpty(item.U_GrpCode))
                {
                    ComboBox suOiidCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(item.U_GrpCode, suOiidCmb);
                }

                // After the values are written, the form goes back to OK mode; view mode is left
                // as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
