/*
 * Keeps item group forms and an item group document in step around SAP data events. Each handler
 * takes the active form, freezes it, builds a fresh item group document through the factory, fills
 * it from the form, then calls one document method for that event. Its result, or any exception,
 * decides through SetBubbleEvent whether SAP goes on with the add, update or delete. Handlers
 * share no state: each event builds its own document, and the form is always unfrozen in finally.
 */
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using System;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// Handles data events only for forms of type DORBEFEN_OIGroup; HandleEvent applies the same check
    /// to each incoming event.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler: ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is read outside the try, so a failure here is not turned into a
            // cancelled event and there is nothing to unfreeze.
            SAPbouiCOM.Form activeSboForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes many
                // fields.
                activeSboForm.Freeze(true);
                IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(activeSboForm, true);

                // A false result cancels the add and shows the document's ErrorDescription; true
                // lets SAP save the record.
                if (!((itemGroup as UIUDOBean).LoadToFormBeforeAdd(activeSboForm)))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception cancels the add with its message instead of reaching SAP.
                SetBubbleEvent(false, ex.Message);
            }
            finally { activeSboForm.Freeze(false); }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Blanks the GroupName user data source after the add; this runs without freezing or
            // exception handling.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeSboForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {

                activeSboForm.Freeze(true);
                IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(activeSboForm, true);

                if (!((itemGroup as UIUDOBean).LoadToFormBeforeUpdate(activeSboForm)))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { activeSboForm.Freeze(false); }
        }

        /// <summary>
        /// Nothing is done after an update completes.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeSboForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is built before the try, so a factory failure here escapes uncaught.
            // Unlike add and update, LoadFromForm is then called without the second argument.
            IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
            try
            {
                activeSboForm.Freeze(true);
                (itemGroup as UIUDOBean).LoadFromForm(activeSboForm);
                // Only a failed CanDelete sets the bubble state; when deletion is allowed, nothing
                // here changes it.
                if (!(itemGroup as IUDOBean).CanDelete())
                {
                    // Shows a fixed status bar message first, then the document's own error text
                    // is passed when cancelling.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, (itemGroup as IUDOBean).ErrorDescription);
                }
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { activeSboForm.Freeze(false); }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form activeSboForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // After a load, the document reads the form and writes derived values back into
                // it.
                activeSboForm.Freeze(true);
                IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(activeSboForm);
                (itemGroup as UIUDOBean).LoadToFormAfterLoad(activeSboForm);
            }
            catch (Exception ex)
            {
                // The load has already happened, so this passes the exception message back as a
                // refused event.
                SetBubbleEvent(false, ex.Message);
            }
            finally { activeSboForm.Freeze(false); }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses case-sensitive string Equals, so only the exact form type passes; a null
            // FormTypeEx throws here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
