/*
 * Validates and refreshes item classification group forms around data events. Before add, update
 * and delete, each handler loads the form's contents into a factory-built business object and
 * cancels the event through SetBubbleEvent when its check fails. After a load, it writes the
 * object back to the form. Each handler works on the application's active form and freezes it
 * while doing so. HandleEvent limits handling to forms whose FormTypeEx matches the attribute's
 * form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.Application.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so change both together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public ItemClassificationGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the active form, not from anything in businessObjectInfo.
            SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suspends redraw while the object reads and writes the form. The finally
                // block unfreezes it even when an exception is caught.
                Form.Freeze(true);
                // Creates an item classification group document through the factory. Casting it to
                // UIUDOBean lets it read from and write to the form.
                IItemClassificationGroup udo =
                        UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (udo as UIUDOBean).LoadFromForm(Form);
                // A false result from LoadToFormBeforeAdd blocks the add, and the object's
                // ErrorDescription becomes the message shown.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and shows the exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                Form.Freeze(true);
                IItemClassificationGroup udo =
                        UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (udo as UIUDOBean).LoadFromForm(Form);
                // This follows the same flow as the add handler but uses the update-specific
                // check.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(Form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the add and update handlers, this one creates the document before the try
            // block.
            Form Form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemClassificationGroup udo =
                UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
            try
            {
                Form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(Form);
                // SetBubbleEvent is called only when CanDelete fails. When deletion is allowed,
                // this handler makes no SetBubbleEvent call.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Form data goes into the object and then straight back out through LoadToForm, so
                // the form is rewritten from the object's state.
                Form.Freeze(true);
                IItemClassificationGroup udo =
                        UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (udo as UIUDOBean).LoadFromForm(Form);
                (udo as UIUDOBean).LoadToForm(Form);
            }
            catch (Exception ex)
            {
                // A failure here is reported through SetBubbleEvent(false) even though the data
                // has already loaded.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals is ordinal and case-sensitive, so a form type that differs only in
            // letter case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
