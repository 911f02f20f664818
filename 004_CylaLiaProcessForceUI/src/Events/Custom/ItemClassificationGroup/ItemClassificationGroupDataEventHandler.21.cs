/*
 * Validates and syncs the item classification group form through a document object during SAP
 * Business One form data events. Before add, update or delete, each handler builds the document
 * from the active form's fields and asks it to check itself; on failure it cancels the event with
 * the document's error text. After a load, the document is rebuilt from the form and written back
 * into it. Every handler freezes the form while it works and unfreezes it in a finally block.
 * HandleEvent limits handling to forms whose extended type matches the attribute's form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This lookup sits outside the inner try, so a failure to get the active form
                // reaches the outer catch and propagates to the caller instead of cancelling the
                // event.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Any exception from creating, loading or validating the document is caught
                    // below and cancels the add with the exception message.
                    var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocItemClassificationGroup) as IItemClassificationGroup;
                    (doc as UIUDOBean).LoadFromForm(form);

                    // A false result cancels the add and reports the document's ErrorDescription;
                    // the early return still runs the finally block, so the form is unfrozen.
                    if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
                        return;
                    }

                    // Setting true explicitly lets the add continue once validation passes.
                    SetBubbleEvent(true);
                }
                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Runs on success, cancel and exception alike, so the form is never left
                    // frozen.
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done after a successful add; the empty try changes nothing.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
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
                    var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocItemClassificationGroup) as IItemClassificationGroup;
                    (doc as UIUDOBean).LoadFromForm(form);

                    // Same flow as before add, but the document's update-specific check decides
                    // whether the update proceeds.
                    if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
                        return;
                    }

                    SetBubbleEvent(true);
                }
                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Unlike add and update, the document is created outside the inner try, so a
                // factory failure propagates rather than cancelling the delete.
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocItemClassificationGroup) as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);

                    // When CanDelete succeeds, no SetBubbleEvent call is made here, so the bubble
                    // flag is left untouched.
                    if (!doc.CanDelete())
                    {
                        SetBubbleEvent(false, doc.ErrorDescription);
                        return;
                    }
                }
                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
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
                    var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocItemClassificationGroup) as IItemClassificationGroup;
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception exc)
                {
                    // A failure during this refresh is reported through SetBubbleEvent with the
                    // exception message.
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive string comparison; a null FormTypeEx throws,
                // and the exception is rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
            }
            catch
            {
                throw;
            }
        }
    }
}
