/*
 * Runs the data events of forms of type DORBEFEN_ItemClasGrp. Each handler with a body reads the
 * active form, builds an item classification group document from the factory and fills it with
 * LoadFromForm. Before add and update, the matching LoadToFormBefore call decides whether the
 * event goes on. Before delete, CanDelete decides instead. After load, the document writes its
 * values back to the form. The form is frozen during this work and unfrozen in a finally block,
 * and any exception cancels the event with its message.
 */
using System;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

// ReSharper disable once CheckNamespace
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// This form type string must match the one compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try, so the finally block can unfreeze the same form.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Casting to UIUDOBean gives null if the document is not one, and the
                // NullReferenceException that follows is caught and reported below.
                IItemClassificationGroup doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClasGroup) as IItemClassificationGroup;
                (doc as UIUDOBean).LoadFromForm(form);

                // A false result cancels the add and shows the document's ErrorDescription. A true
                // result lets the add go on.
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the factory or the form, cancels the add.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemClassificationGroup doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClasGroup) as IItemClassificationGroup;
                (doc as UIUDOBean).LoadFromForm(form);

                // Same rule as before add: false cancels the update with the document's error
                // text.
                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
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
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception here is not turned into a
            // cancelled event.
            IItemClassificationGroup doc =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClasGroup) as IItemClassificationGroup;

            try
            {
                form.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(form);

                // No SetBubbleEvent(true) is called on success, so the delete keeps whatever
                // bubble state it already had.
                if (!doc.CanDelete())
                    SetBubbleEvent(false, doc.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemClassificationGroup doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClasGroup) as IItemClassificationGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                // Errors after load are reported through the same cancel path as the before
                // events.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemClasGrp are handled, matching the type in the
            // EnableEvent attribute; the comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
