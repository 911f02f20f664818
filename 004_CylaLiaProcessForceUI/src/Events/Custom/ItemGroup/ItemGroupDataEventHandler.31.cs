/*
 * Checks and post-processes add, update, delete and load on the DORBEFEN_OIGroup form. Each
 * handler creates a new item group object through UdoFactoryClass, fills it from the active form,
 * and lets it validate the data or write values back to the form. When the object returns false or
 * an exception is caught, SetBubbleEvent(false, message) cancels the operation and passes on the
 * object's ErrorDescription or the exception text. The form is frozen while this runs and unfrozen
 * in a finally block. HandleEvent limits the handler to this form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo, so
            // the add is checked against whichever form is active when the event fires.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraw while the object reads and writes the form, and the
                // finally block unfreezes it even after an exception.
                form.Freeze(true);
                // Both conversions use "as", so a null result makes the next call throw
                // NullReferenceException, and the catch turns that into a cancelled add.
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form, true);

                // LoadToFormBeforeAdd returns false to reject the add, and its ErrorDescription
                // becomes the cancellation message.
                if (!((group as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ((IUDOBean) group).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reset GroupName field after add
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // This handler has no try block and no freeze, so an exception from this lookup
            // reaches the caller.
            form.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form, true);

                // Follows the same steps as the add check, but calls LoadToFormBeforeUpdate.
                if (!((group as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ((IUDOBean) group).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created outside the try block, so an exception from CreateDocument is
            // not caught by this handler.
            IItemGroup group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
            try
            {
                form.Freeze(true);
                (group as API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, a status bar message is shown first and then the
                // delete is cancelled with the object's ErrorDescription. When it returns true,
                // this handler does not call SetBubbleEvent.
                if (!((IUDOBean) group).CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, ((IUDOBean) group).ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After a record loads, the object reads the form and then writes its values back
                // through LoadToFormAfterLoad.
                var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form);
                ((group as API.Core.UIUDOBean)).LoadToFormAfterLoad(form);
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is called on FormTypeEx itself, so that property must not be null.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
