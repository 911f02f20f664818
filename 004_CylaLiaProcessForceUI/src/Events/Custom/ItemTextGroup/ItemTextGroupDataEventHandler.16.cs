/*
 * Handles SAP Business One form data events for item text group forms by creating a new document
 * from the UDO factory for each event and moving values between it and the form. Before add,
 * update and delete, the form's values are copied into the document with LoadFromForm and checked;
 * a failed check or any exception vetoes the event through SetBubbleEvent, with the document's
 * ErrorDescription or the exception message. After update and after load, document state is
 * written back to the form with LoadToForm. Each handler that touches a form freezes it and
 * unfreezes it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses whichever form is active rather than businessObjectInfo.FormUID, so this
                // relies on the item text group form having focus when the event fires.
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values are read and written; the finally block
                    // always releases it, even when loading throws.
                    activeForm.Freeze(true);
                    // A new document with an empty key is built for every event, so no state
                    // carries over from one event to the next.
                    IItemTextGroup itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                    // A false result cancels the add and shows the document's ErrorDescription; a
                    // true result explicitly lets the add go ahead.
                    if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Exceptions from loading or checking are turned into a veto with their
                    // message instead of escaping to the caller.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner try reach here, such as reading the active form
                // or unfreezing it; a bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; the try and catch wrap an empty body.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    IItemTextGroup itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                    // Same pattern as the add check, but it uses the update-specific check.
                    if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)                             
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID rather
                // than taking the active form.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the form has no "Load" user data source, so the catch
                        // creates it as a short number of length 5 and sets the same value again.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // This handler has no inner catch, so a load failure is rethrown by the outer
                    // catch rather than turned into a veto.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure is rethrown
                // rather than vetoing the delete.
                IItemTextGroup itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                try
                {
                    activeForm.Freeze(true);
                    (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                    // Bubbling is only set to false on failure; when deletion is allowed,
                    // SetBubbleEvent is never called.
                    if (!itemTextGroup.CanDelete())
                    {
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    activeForm.Freeze(true);
                    // Reads the loaded record from the form into the document, then writes it back
                    // so the form shows what the document derives.
                    IItemTextGroup itemTextGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(activeForm);
                    (itemTextGroup as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Equals here is an ordinal, case-sensitive comparison, and a null FormTypeEx would throw.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only events whose form type is "DORBEFEN_ItemTxtGrp", the same type named in
            // the class attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
