/*
 * Checks and refreshes item classification group form data around the add, update, delete and load
 * events. Each handler takes the active form, freezes it, and builds a new document through the
 * factory with an empty key. It then copies the form values into that document and asks the
 * document to check the data or write values back to the form. When a check fails or an exception
 * occurs, the handler cancels the event through SetBubbleEvent with a message. The add-after and
 * update-after handlers do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
    using CylaLia.Core.Connection;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;

    /// <summary>
    /// The form type string here is the same literal that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form comes from the application's active form, not from businessObjectInfo.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing happens inside the try, so the finally block unfreezes the form
                    // even when loading or validation throws.
                    form.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd receives the same form after LoadFromForm has filled the
                    // document. A false result cancels the add and reports the document's
                    // ErrorDescription. A true result lets the add proceed.
                    if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions inside the inner try are not rethrown. They cancel the event with
                    // the exception's message instead.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // This outer catch only rethrows, so a failure while reading ActiveForm goes to
                // the caller unchanged.
                throw;
            }
        }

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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {

                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // This mirrors the add path, but uses LoadToFormBeforeUpdate as the check.
                    if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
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
                // Here the document is created before the inner try. A factory failure therefore
                // skips the inner catch and is rethrown by the outer one, instead of cancelling
                // the event with a message.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // SetBubbleEvent is called only when CanDelete returns false. When deletion is
                    // allowed, no call is made.
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {

                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // After a load, the form values go into the document and straight back to the
                    // form, so the document can adjust what is displayed. No validation result is
                    // checked here.
                    var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // string.Equals is an ordinal, case-sensitive comparison. If FormTypeEx were null,
                // this would throw a NullReferenceException, which the catch rethrows.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
