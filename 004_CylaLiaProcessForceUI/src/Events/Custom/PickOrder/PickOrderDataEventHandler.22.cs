/*
 * Runs the pick order form's add, update, delete and load data events, and acts only for the form
 * type that HandleEvent accepts. Before an add or update, a new pick order document is built from
 * the factory, filled from the form and checked; a failed check vetoes the event through
 * SetBubbleEvent(false, ...). A serial or batch quantity mismatch, thrown directly or wrapped as
 * an inner exception, also opens a selector at the first line managed by serial ("S") or batch
 * ("B"). The document built by a before handler is kept in tempUdo, and the matching after handler
 * calls AfterAdd or AfterUpdate on it, so the before handler must run first. Each handler that
 * touches the form freezes it while working and unfreezes it in finally.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing on every field change while the document reads
                // and writes it; the finally block unfreezes it on every return path.
                form.Freeze(true);
                // A new document is created on each add attempt, so state from an earlier failed
                // attempt is not reused.
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoPickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, bubbling is turned off so the add is
                // cancelled, with the error description as the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                return;
            }
            catch (SerialNumberQuantityMissMatchException exception)
            {
                SetBubbleEvent(false, exception.Message);
                // The message is set first, then the selector opens on the first line whose item
                // is managed by serial numbers, so the user can fix the quantities.
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                return;
            }
            catch (BatchNumberQuantityMissMatchException exception)
            {
                SetBubbleEvent(false, exception.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Mismatch exceptions can also arrive wrapped in another exception; the inner
                // exception is checked so the same selector still opens.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoPickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(form,true);
                // Unlike the add path, the result is set explicitly either way, and a failed check
                // gives no message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
                return;
            }
            catch (SerialNumberQuantityMissMatchException exception)
            {
                SetBubbleEvent(false, exception.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                return;
            }
            catch (BatchNumberQuantityMissMatchException exception)
            {
                SetBubbleEvent(false, exception.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                return;
            }
            catch (Exception ex)
            {
                // Any other error cancels the update with its message, and wrapped serial or batch
                // mismatches still open the selector, as on the add path.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
                return;
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet; the catch
                    // then adds it as a short number of size 5 and sets the same value, so the
                    // flag ends up as "1" either way.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }

                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the application's active form, not from businessObjectInfo as
            // in the other handlers.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoPickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete cancels the delete with the error description; an
                // exception cancels it with the exception's message.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

                return;
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // The document is created outside the try, so a failure in the factory is not caught
            // here.
            tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoPickOrder);
            try
            {
                // After a record loads, the document reads the form and then writes its after-load
                // values back.
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Pick quantity fields are made non-editable once a record is loaded.
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                // A load cannot be vetoed after it happened, so errors are only shown to the user.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose type matches the type named in the EnableEvent
            // attribute are handled; all others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
