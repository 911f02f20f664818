/*
 * Validates and refreshes item group form data around add, update, delete and load events. Each
 * handler creates a fresh item group document through the factory, fills it from the active form,
 * and lets that document decide the outcome. The outcome goes to SetBubbleEvent, which either lets
 * the event continue or cancels it with a message. Every handler that freezes the form unfreezes
 * it in a finally block, so redraw resumes even when an exception is caught.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the application's active form, not from businessObjectInfo,
            // so the form raising the event is assumed to be the active one.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new document is built on each event, so no state carries over between events.
                IItemGroup iItemGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup);
                ((iItemGroup as UIUDOBean)).LoadFromForm(form, true);
                // A false result cancels the add, and the document's ErrorDescription becomes the
                // message shown to the user.
                if (!(iItemGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    base.SetBubbleEvent(false, iItemGroup.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or validating also cancels the add, using the
                // exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike, so the form never stays frozen.
                form.Freeze(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the GroupName user data source after the add, so the next entry starts with
            // an empty value.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroup iItemGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup);
                ((iItemGroup as UIUDOBean)).LoadFromForm(form, true);
                // Follows the same steps as the add check but validates through
                // LoadToFormBeforeUpdate.
                if (!(iItemGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, iItemGroup.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing needs refreshing after an update.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so an exception from the factory is
            // not caught here and the form is not yet frozen.
            IItemGroup iItemGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup);
            try
            {
                form.Freeze(true);
                (iItemGroup as UIUDOBean).LoadFromForm(form);
                // When deletion is allowed, SetBubbleEvent is not called and the bubble state is
                // left unchanged.
                if (!iItemGroup.CanDelete())
                {
                    // A localized status-bar message is shown in addition to the error description
                    // passed to SetBubbleEvent.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    base.SetBubbleEvent(false, iItemGroup.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After a load, the document reads the form and then writes back through
                // LoadToFormAfterLoad; a failure cancels the event with the exception message.
                var iItemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (iItemGroup as UIUDOBean).LoadFromForm(form);
                (iItemGroup as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OIGroup reach the handlers below; any other form type is
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
