/*
 * Handles data events for the item classification group form. Before an add, update or delete, it
 * builds a document object from the active form and lets that object decide whether the action
 * goes ahead. After a record loads, it passes the form through the same kind of object. Each
 * handler makes a new document from the factory by object type, so no state is kept between
 * events. Failures are reported through SetBubbleEvent with the document's ErrorDescription or the
 * exception message, and the form stays frozen until a finally block unfreezes it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The event name here matches the FormTypeEx string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The form is read into a fresh document, and the boolean from LoadToFormBeforeAdd decides
        /// the outcome. SetBubbleEvent(true) is reached only when it returns true.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Freeze sits inside the try so the finally unfreezes the form even if a later
                    // step throws. The early return also passes through that finally.
                    form.Freeze(true);
                    // If either as-cast yields null, the next line throws a
                    // NullReferenceException, and the catch below reports it with
                    // SetBubbleEvent(false, message).
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemClasGrp) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);

                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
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
            catch (Exception)
            {
                // This rethrows with the original stack trace. Only failures outside the inner try
                // reach it, such as reading ActiveForm, SetBubbleEvent inside the catch, or
                // Freeze(false).
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after a successful add; the try/catch only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This follows the same sequence as the add check, but LoadToFormBeforeUpdate makes the
        /// decision.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemClasGrp) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);

                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Unlike add and update, the document is created before the inner try. A factory
                // exception therefore skips the inner catch and is rethrown by the outer one
                // without any SetBubbleEvent call. Freeze(true) has not run yet at that point.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemClasGrp) as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);

                    // SetBubbleEvent is called only when CanDelete refuses. When deletion is
                    // allowed nothing is called here, whereas add and update call
                    // SetBubbleEvent(true).
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document is first filled from the form and then handed back to
        /// it through LoadToForm, always in that order. Nothing here decides whether an action
        /// proceeds.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemClasGrp) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events raised by a form whose FormTypeEx is exactly "DORBEFEN_ItemClasGrp" reach
            // the overrides; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
