/*
 * Handles data events on the item group form by handing the form's contents to a new item group
 * object from the factory. Before add and update, that object reads the form, validates it and
 * writes back to it; a false result or an exception cancels the event with an error message.
 * Before delete, the event is cancelled if the object says it cannot be deleted, and after load
 * the object fills the form. Each handler works on the application's active form and freezes it
 * until the finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Menu.Enumerators;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Model;
using CylaLia.ProcessForce.API.Core.ActionLog;
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The same form type string is checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler:ApplicationDataEvent
    {
        public ItemGroupDataEventHandler() : base() { }

        [LogAttribute]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freeze is called inside the try, so the finally block unfreezes the form even if
                // loading or validation throws.
                form.Freeze(true);
                // A new item group is created for every event, so nothing is kept between calls.
                IItemGroup itemGroup = UdoFactoryClass.CreateDocument("",ObjectTypes.ItemGroup_OIGroup) as IItemGroup;
                (itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // The result of LoadToFormBeforeAdd decides whether the add goes on; false cancels
                // it and shows the object's ErrorDescription.
                if(!(itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch(Exception error)
            {
                // Any exception thrown while creating, loading or validating cancels the add and
                // shows the exception's message.
                SetBubbleEvent(false,error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a completed add, clears the GroupName user data source on the active form.
            // This handler has no freeze and no exception handling.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        [LogAttribute]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemGroup_OIGroup) as IItemGroup;
                (itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // Works like the add path, but LoadToFormBeforeUpdate decides whether the update
                // goes on.
                if (!(itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogAttribute]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The item group is created before the try, so an exception thrown by the factory here
            // is not turned into a cancelled event.
            IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemGroup_OIGroup) as IItemGroup;
            try
            {
                form.Freeze(true);
                (itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // If CanDelete returns true, this handler does not call SetBubbleEvent.
                if(!itemGroup.CanDelete())
                {
                    // A status-bar message given by its key is shown before the delete is
                    // cancelled with the object's own error text.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogAttribute]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // As in the delete path, LoadFromForm is called without the second argument that
                // add and update pass as true.
                IItemGroup itemGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemGroup_OIGroup) as IItemGroup;
                (itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (itemGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception error)
            {
                // An exception while loading or filling the form calls SetBubbleEvent(false) with
                // its message.
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_OIGroup reach the overrides below; any other form type sharing
        /// the business object is ignored.
        /// </summary>
        [LogAttribute]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals compares ordinally and is case-sensitive, so only an exact match
            // passes; a null FormTypeEx would throw here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
