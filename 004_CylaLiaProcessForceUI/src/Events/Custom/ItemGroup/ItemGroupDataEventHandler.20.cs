/*
 * Handles the data events of the item group form. Before an add or update, it copies the form's
 * values into a new item group bean from the factory and lets the bean validate them and write
 * back to the form. If that returns false, the event is cancelled with the bean's error text; if
 * it throws, the event is cancelled with the exception message. Delete is blocked when the bean
 * reports that the group cannot be deleted. After a load, the form is refreshed through the bean.
 * Every handler works on the application's active form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// This form type string is the same one that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
            
        }
        /// <summary>
        /// The true flag passed to LoadFromForm is used here and in the update handler, but not in
        /// the delete or load handlers.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemGroup bean = null;
            try
            {
                // The freeze is undone in the finally block, so the form is unfrozen even when the
                // bean throws.
                form.Freeze(true);
                bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (bean as UIUDOBean).LoadFromForm(form, true);
                if (!(bean as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bean.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Once the add succeeds, the "GroupName" user data source is set back to an empty
            // string, so the entered value does not stay on the form.
            form.DataSources.UserDataSources.Item("GroupName").Value = "";
        }
        /// <summary>
        /// Works the same way as the add handler, except that validation goes through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemGroup bean = null;
            try
            {
                form.Freeze(true);
                bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (bean as UIUDOBean).LoadFromForm(form, true);
                if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, bean.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Cancels only when CanDelete returns false: it shows the status message and cancels with
        /// the bean's ErrorDescription. When CanDelete is true, the bubble flag is not set.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
            try
            {
                form.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(form);
                if (!bean.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, bean.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record from the form into a bean, then writes it back through
        /// LoadToFormAfterLoad. Any exception sets the bubble flag to false with the exception
        /// message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sourceForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                sourceForm.Freeze(true);
                IItemGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (bean as UIUDOBean).LoadFromForm(sourceForm);
                (bean as UIUDOBean).LoadToFormAfterLoad(sourceForm);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);

            }
            finally
            {
                sourceForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx exactly equals "DORBEFEN_OIGroup" are
            // handled, because string.Equals compares ordinally and is case-sensitive.
            bool res = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            return res;
        }
    }
}
