/*
 * Handles data events for one custom item classification group form. Before an add or update, each
 * handler builds an empty item classification group document from the factory, fills it from the
 * active form and passes the outcome of its before-add or before-update step to SetBubbleEvent.
 * Before a delete, the handler checks CanDelete. After a load, it runs the form through the
 * document and back. Every handler freezes the form while it works and unfreezes it in a finally
 * block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The finally block unfreezes the form even if a later step throws.
                form.Freeze(true);
                // If the factory result is not an IItemClassificationGroup, `as` yields null, and
                // the next line's exception lands in the catch below.
                IItemClassificationGroup new_document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (new_document as UIUDOBean).LoadFromForm(form);
                // A false result passes false and the document's ErrorDescription to
                // SetBubbleEvent; true passes true.
                if (!(new_document as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, new_document.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception becomes a false bubble result carrying the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same sequence as the before-add handler, but it calls LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassificationGroup new_document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (new_document as UIUDOBean).LoadFromForm(form);
                if (!(new_document as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, new_document.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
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

        /// <summary>
        /// Unlike add and update, this handler never calls SetBubbleEvent(true) when the check
        /// passes.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory exception here is not caught
            // by this handler.
            IItemClassificationGroup new_document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
            try
            {
                form.Freeze(true);
                (new_document as UIUDOBean).LoadFromForm(form);
                if (!new_document.CanDelete())
                {
                    SetBubbleEvent(false, new_document.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record from the form into a new document, then writes it back with
        /// LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassificationGroup old_document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (old_document as UIUDOBean).LoadFromForm(form);
                (old_document as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is ordinal and case-sensitive, so only this exact form type is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
