/*
 * Checks item classification group records on a form before they are added, updated or deleted,
 * and writes the record back into the form after it loads. Each handler takes the active form and
 * freezes it. It then builds a new document through the factory, fills the document from the form,
 * and asks it to check the record or write back. A failed check or a caught exception sets the
 * bubble flag to false with a message. The freeze is lifted in finally, and HandleEvent limits all
 * of this to one form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The same form type string is compared in HandleEvent, so the two should be kept in step.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    [ExtremelyVerbose("Extreme")]
    internal class ItemClassificationGroupDataEventHandler: ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is committed, and the bubble flag set here decides whether the add
        /// goes on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The form is frozen while the document reads and writes its fields, and the
                    // finally block unfreezes it even when an exception is caught below.
                    form.Freeze(true);
                    IItemClassificationGroup ItemClassificationGroupDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup)
                            as IItemClassificationGroup;
                    (ItemClassificationGroupDocument as UIUDOBean).LoadFromForm(form);
                    // A false result is reported with the document's ErrorDescription; a true
                    // result sets the bubble flag to true so the add can go on.
                    if (!(ItemClassificationGroupDocument as UIUDOBean).LoadToFormBeforeAdd(form))
                        base.SetBubbleEvent(false, ItemClassificationGroupDocument.ErrorDescription);
                    else
                        base.SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    // The exception does not propagate; it becomes a refused event with its
                    // message, and finally still runs after the return.
                    base.SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Only failures outside the inner try reach here, such as reading the active form
                // or an error while unfreezing in finally, and they are rethrown as they are.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


        }

        /// <summary>
        /// Follows the same steps as the add handler, but checks the record with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup ItemClassificationGroupDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup)
                            as IItemClassificationGroup;
                    (ItemClassificationGroupDocument as UIUDOBean).LoadFromForm(form);
                    // A false result blocks the update with the document's error text.
                    if (!(ItemClassificationGroupDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                        base.SetBubbleEvent(false, ItemClassificationGroupDocument.ErrorDescription);
                    else
                        base.SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    base.SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            

        }

        /// <summary>
        /// Here the document is created before the inner try, so a factory failure is rethrown by
        /// the outer catch instead of being reported through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IItemClassificationGroup ItemClassificationGroupDocument =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup)
                        as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);
                    (ItemClassificationGroupDocument as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns true, no bubble value is set here, so the delete goes
                    // on with whatever value is already in place.
                    if (!ItemClassificationGroupDocument.CanDelete())
                        base.SetBubbleEvent(false, ItemClassificationGroupDocument.ErrorDescription);
                }
                catch (Exception e)
                {
                    base.SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded: the document reads the form and then writes its own view
        /// of the record back into it through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup classificationGroupDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup)as IItemClassificationGroup;
                    (classificationGroupDocument as UIUDOBean).LoadFromForm(form);
                    (classificationGroupDocument as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // The record has already loaded, so this only reports the message through the
                    // bubble flag.
                    base.SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }

            
        }

        /// <summary>
        /// A null FormTypeEx makes the Equals call throw instead of returning false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemClasGrp are handled; the match is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
