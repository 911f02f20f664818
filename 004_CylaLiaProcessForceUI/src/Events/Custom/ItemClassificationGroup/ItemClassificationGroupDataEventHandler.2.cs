/*
 * Validates the item classification group form's data events before they proceed. Before add and
 * before update, a new document is filled from the active form and checked. Before delete, the
 * document decides whether deletion is allowed. After load, the document is filled from the form
 * and written back. Every handler freezes the active form while it works and unfreezes it in a
 * finally block. SetBubbleEvent carries the decision and any error text, and HandleEvent limits
 * the handlers to one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freeze(true) is matched by Freeze(false) in the finally block, so the form is
                // unfrozen even when loading or validation throws.
                form.Freeze(true);
                // The document is created with an empty key and gets its values only from the
                // LoadFromForm call that follows.
                IItemClassificationGroup element = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (element as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add with the document's ErrorDescription as the
                // message; only a true result lets the add go ahead.
                if (!(element as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, element.ErrorDescription);
                else SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Exceptions are not rethrown: any failure in creating, loading or validating
                // cancels the add with the exception text.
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
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassificationGroup element = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (element as UIUDOBean).LoadFromForm(form);
                // Same flow as the add handler, but validation goes through
                // LoadToFormBeforeUpdate.
                if (!(element as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, element.ErrorDescription);
                else SetBubbleEvent(true);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the other handlers, the document is created before the try, so an exception
            // from CreateDocument is not turned into a cancelled event here.
            IItemClassificationGroup element = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
            try
            {
                form.Freeze(true);
                (element as UIUDOBean).LoadFromForm(form);
                // Only a refusal sets the bubble value; when CanDelete returns true this handler
                // leaves it unchanged.
                if (!element.CanDelete())
                    SetBubbleEvent(false, element.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The freshly loaded form values are read into a new document, then written back
                // to the form through LoadToForm.
                IItemClassificationGroup element = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (element as UIUDOBean).LoadFromForm(form);
                (element as UIUDOBean).LoadToForm(form);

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
            // Only events from the DORBEFEN_ItemClasGrp form type reach these handlers; the
            // comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
