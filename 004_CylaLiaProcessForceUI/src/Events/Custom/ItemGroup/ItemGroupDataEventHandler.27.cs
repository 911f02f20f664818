/*
 * Handles data events of the item-group form. Before an add, update or delete, it copies the
 * active form's fields into an item-group UDO bean made by the factory and lets that bean check or
 * adjust them. If the bean reports a failure or anything throws, the event is cancelled with the
 * bean's error or the exception message. After a load, the bean writes values back to the form,
 * and after an add one user data source is cleared. A new bean is created for every event, and the
 * class holds no fields, so no state passes between handlers.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Tools.Log;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// Only forms whose type is "DORBEFEN_OIGroup" reach these handlers; HandleEvent below applies the
    /// same check to each event.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form with LoadFromForm(form, true), then asks LoadToFormBeforeAdd to prepare
        /// it. A false result cancels the add with the bean's ErrorDescription. A true result calls
        /// SetBubbleEvent() with no arguments so the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form from redrawing while the bean changes it. The finally
                // block unfreezes it on every exit, including the early returns and the catch
                // path.
                form.Freeze(true);
                var iUdoBean =
                    Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        Core.ObjectTypes.DORBEFEN_OItemGroup) as
                        API.Documents.ItemGroup.IItemGroup;
                (iUdoBean as Core.UIUDOBean).LoadFromForm(form, true);
                if (!(iUdoBean as Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, iUdoBean.ErrorDescription);
                    return;
                }
                SetBubbleEvent();
            }
            catch (Exception e)
            {
                // Any exception from creating or loading the bean cancels the add and shows the
                // exception message.
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
                
            }          
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the "GroupName" user data source on whichever form is active after the add
            // completes.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Follows the same steps as the add handler, but prepares the form with
        /// LoadToFormBeforeUpdate instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var iUdoBean =
                    Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        Core.ObjectTypes.DORBEFEN_OItemGroup) as
                        API.Documents.ItemGroup.IItemGroup;
                (iUdoBean as Core.UIUDOBean).LoadFromForm(form, true);
                if (!(iUdoBean as Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, iUdoBean.ErrorDescription);
                    return;
                }
                SetBubbleEvent();
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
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
        /// Here the bean is created before the try block, and LoadFromForm is called without the
        /// second argument. Unlike the add and update handlers, success does not call
        /// SetBubbleEvent(), so the delete is cancelled only when CanDelete fails or an exception
        /// occurs.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            var iUdoBean =
                Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        Core.ObjectTypes.DORBEFEN_OItemGroup) as
                        API.Documents.ItemGroup.IItemGroup;
            try
            {
                form.Freeze(true);
                (iUdoBean as Core.UIUDOBean).LoadFromForm(form);
                if (!iUdoBean.CanDelete())
                {
                    // Shows a status-bar message by its resource key, then cancels with the bean's
                    // own error text.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                   SetBubbleEvent(false, iUdoBean.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        
        /// <summary>
        /// Refills the bean from the freshly loaded form, then LoadToFormAfterLoad writes values
        /// back to it. An exception here only reports its message through SetBubbleEvent(false,
        /// ...).
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var iUdoBean =
                    Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        Core.ObjectTypes.DORBEFEN_OItemGroup) as
                        API.Documents.ItemGroup.IItemGroup;
                (iUdoBean as Core.UIUDOBean).LoadFromForm(form);
                (iUdoBean as Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses a case-sensitive ordinal comparison, so only an exact match of the form type
            // lets an event through.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
