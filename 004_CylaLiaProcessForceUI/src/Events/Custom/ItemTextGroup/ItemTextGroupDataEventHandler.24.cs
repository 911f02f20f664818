/*
 * Handles data events for forms whose type is "DORBEFEN_ItemTxtGrp", a filter that HandleEvent
 * applies. Before add or update, a new item text group document is filled from the active form and
 * validated, and the result decides whether the event goes on, with the document's error text
 * given on refusal. Delete is refused when the document says it cannot be deleted. After load and
 * after update the document is written back to the form. Each handler freezes the form while it
 * works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form comes from the active form, not from businessObjectInfo.FormUID. The handler
        /// therefore relies on the form being added still having focus.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values are loaded. The finally block always
                    // unfreezes the form, even when validation throws.
                    f.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemTextGroup) as IItemTextGroup;
                    (document as UIUDOBean).LoadFromForm(f);
                    // If the check returns false, the add is cancelled and the document's
                    // ErrorDescription is shown. If it returns true, the event is let through.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(f))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exc)
                {

                    // Any exception raised while building or checking the document cancels the add
                    // with its message instead of escaping to the caller.
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Only errors outside the inner block reach here, such as reading the active form.
                // They are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; the empty try/catch has no effect.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors the add check but calls LoadToFormBeforeUpdate, so an update is cancelled on the
        /// same terms.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    f.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemTextGroup) as IItemTextGroup;
                    (document as UIUDOBean).LoadFromForm(f);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(f))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exc)
                {

                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler looks the form up by FormUID, unlike the others, which use the
                // active form.
                var f = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    f.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemTextGroup) as IItemTextGroup;
                    (document as UIUDOBean).LoadToForm(f);
                    // This block has no catch, so an exception from LoadToForm leaves the handler
                    // after unfreezing rather than cancelling the event.
                    try
                    {
                        // Item throws when no "Load" data source exists yet. The catch then adds
                        // it as a short number of length 5 and sets the same value, so later calls
                        // take the first path.
                        f.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        f.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        f.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a failure here is rethrown
                // rather than turned into a refused delete.
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemTextGroup) as IItemTextGroup;
                try
                {
                    f.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(f);
                    // Only a false CanDelete blocks the delete; otherwise the bubble flag is left
                    // as it was.
                    if (!document.CanDelete())
                        SetBubbleEvent(false, document.ErrorDescription);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    f.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemTextGroup) as IItemTextGroup;
                    (document as UIUDOBean).LoadFromForm(f);
                    (document as UIUDOBean).LoadToForm(f);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // A null FormTypeEx would throw here, and the catch would rethrow it.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
