/*
 * Handles data events of the item classification group form: before add, update and delete, and
 * after load. Each handler takes the active form, freezes it, gets a new item classification group
 * object from the factory and fills it from the form. Before add and update, the object's
 * form-writing check decides whether the event goes on. Before delete, CanDelete decides. After
 * load, the object is read from the form and written back.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using IItemClassificationGroup = CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
using UIUDOBean = CylaLia.ProcessForce.API.Core.UIUDOBean;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The form type here is the same string that HandleEvent compares against, so a change to one
    /// needs the same change to the other.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() : base()
        {
        }
        [LogMethodCall]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used rather than anything from businessObjectInfo, and the as
            // cast gives null when the active form is not a Form.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
            try
            {
                // The form is frozen while the object reads and writes its items, and the finally
                // block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                // A new object is created for each event, so no state carries over from one event
                // to the next.
                var bean =
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.DORBEFEN_TItemClassificationGroup) as IItemClassificationGroup);
                (bean as UIUDOBean).LoadFromForm(form);
                // A false result stops the add, and the object's ErrorDescription, read through
                // IUDOBean, is passed along with the false bubble value.
                if (!(bean as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, (bean as IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception in the try block, including a failed cast, becomes a false bubble
                // value with the exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after an add or an update, because both after-handlers are empty.
        /// </summary>
        [LogMethodCall]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogMethodCall]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
            try
            {
                form.Freeze(true);
                var bean =
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.DORBEFEN_TItemClassificationGroup) as IItemClassificationGroup);
                (bean as UIUDOBean).LoadFromForm(form);
                // This follows the same flow as before add, but LoadToFormBeforeUpdate decides
                // whether the update goes on.
                if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, (bean as IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        [LogMethodCall]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        [LogMethodCall]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
            // The object is created before the try block, so an exception from the factory is not
            // turned into a bubble message here.
            var bean =
                (Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.DORBEFEN_TItemClassificationGroup) as IItemClassificationGroup);
            try
            {
                form.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(form as Form);

                // Only a failed CanDelete sets the bubble value, and when it passes nothing is set
                // here.
                if (!bean.CanDelete())
                {
                    SetBubbleEvent(false, bean.ErrorDescription);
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

        [LogMethodCall]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reading the form into the object and then writing the object back lets LoadToForm
            // rewrite the loaded form from the values it just read.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
            try
            {
                form.Freeze(true);
                var bean =
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.DORBEFEN_TItemClassificationGroup) as IItemClassificationGroup);
                (bean as UIUDOBean).LoadFromForm(form as Form);
                (bean as UIUDOBean).LoadToForm(form as Form);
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
        /// Determine if handle is eligible.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        /// <returns>true if accepted</returns>
        [LogMethodCall]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemClasGrp are handled here, which matches the form type
            // in the EnableEvent attribute on this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
