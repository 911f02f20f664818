/*
 * Validates item classification group data before add, update and delete on forms of type
 * "DORBEFEN_ItemClasGrp", and rewrites the form after a record loads. Each handler takes the
 * active form, freezes it and creates a fresh item classification group object from the UDO
 * factory. It fills that object from the form with LoadFromForm and then asks it to check or write
 * back. The outcome, or an exception's message, goes to SetBubbleEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Aspects.Advices;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Same form type string that HandleEvent compares against; keep the two in step.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Freezing holds redraws while the object reads and writes the form; the finally
                // block unfreezes it even if a step throws.
                form.Freeze(true);

                var objectACT = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                (objectACT as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and passes the object's ErrorDescription along as
                // the message.
                if (!(objectACT as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, objectACT.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception during loading or validation also cancels the action, with the
                // exception's message.
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing happens after a successful add or update.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                var objectACT = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                (objectACT as UIUDOBean).LoadFromForm(form);
                // Same flow as the add check, but with the update-specific validation.
                if (!(objectACT as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, objectACT.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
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
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created before the try block, so an exception from CreateDocument is
            // not caught here and the form is never frozen.
            var objectACT = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;

            try
            {
                form.Freeze(true);
                (objectACT as UIUDOBean).LoadFromForm(form);
                // Delete only ever sets a false result when CanDelete fails; on success it leaves
                // the bubble state as it is.
                if (!objectACT.CanDelete()) SetBubbleEvent(false, objectACT.ErrorDescription);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the object reads the form and then writes itself back with
        /// LoadToForm, so the form shows what the object derives from the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                var objectACT = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                (objectACT as UIUDOBean).LoadFromForm(form);

                (objectACT as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is case-sensitive. A null FormTypeEx would throw here, not return
            // false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
