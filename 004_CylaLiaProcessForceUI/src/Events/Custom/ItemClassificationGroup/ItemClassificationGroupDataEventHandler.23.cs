/*
 * Validates and refreshes the item classification group form around its SAPbouiCOM data events.
 * Before an add or update, each handler builds a fresh document, copies the form into it and lets
 * the document's before-add or before-update check decide, through SetBubbleEvent, whether the
 * event goes on. Before a delete, CanDelete decides instead. After a record loads, the form is
 * copied into a document and written back. Each handler works on the active form, freezes it while
 * working and unfreezes it in finally, and turns exceptions into a vetoed event carrying the
 * exception message.
 */
using System;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_ItemClasGrp"; HandleEvent
    /// applies the same filter.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IItemClassificationGroup document;
            // The form comes from the application's active form, not from businessObjectInfo, so
            // the handler acts on whichever form has focus when the event fires.
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while fields are read and written; the finally block
                // unfreezes the form even when a step throws.
                form.Freeze(true);
                // A new document is created for every event, so no state carries over from one
                // event to the next.
                document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (document as UIUDOBean).LoadFromForm(form);
                // A false result vetoes the add and shows the document's ErrorDescription; true
                // lets the add go ahead.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from creating or loading the document cancels the add with the
                // exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IItemClassificationGroup document;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (document as UIUDOBean).LoadFromForm(form);
                // This follows the same pattern as the add handler, using the document's
                // before-update check.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, document.ErrorDescription);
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
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IItemClassificationGroup document;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike add and update, the document is created before the try, so an exception
            // thrown by CreateDocument is not turned into a vetoed event by the catch below.
            document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only when deletion is refused; when CanDelete returns
                // true, nothing is set here.
                if (!document.CanDelete())
                    SetBubbleEvent(false, document.ErrorDescription);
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
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form is copied into the document and then written back, so whatever
                // LoadToForm sets is refreshed each time a record is loaded.
                IItemClassificationGroup document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                // The load has already happened at this point; SetBubbleEvent(false, ...) is still
                // used so the exception message is reported.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
            
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals compares ordinally and case-sensitively, so a form type that differs
            // only in letter case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }

    }
}
