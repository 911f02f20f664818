/*
 * Handles the data events of the pick order form. Before an add, an update or a delete, and after
 * a load, it builds a new document through the factory into the shared tempUdo field and fills it
 * from the form. It then runs the document's own checks, cancelling the event with a message when
 * they fail. The after-add and after-update handlers reuse the tempUdo left by the matching before
 * handler, so that handler must run first for the same form. Serial or batch quantity mismatches,
 * thrown directly or as an inner exception, open the selector on the first line managed by serial
 * ("S") or batch ("B"). Each handler freezes the form while it works and unfreezes it in finally.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing hides the repaints caused by the many field writes; the finally block
                // unfreezes the form even when a check throws.
                form.Freeze(true);
                // A new document is built for every add, so nothing from an earlier form event is
                // carried over; OnFormDataAddAfter later reads it from tempUdo.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNDEFINED) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returns false when the document refuses the add;
                // SetBubbleEvent(false, ...) then cancels the add and shows the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                // Opens the selector on the first serial-managed line so the user can correct the
                // quantities before trying again.
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                // A mismatch can also arrive wrapped in another exception; checking InnerException
                // still opens the matching selector after the message is shown.
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The add result is handed to the document built in OnFormDataAddBefore; without
                // that earlier call, tempUdo holds whatever the last event left there.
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Unlike the add path, there is no cast to IPickOrder here, because only UIUDOBean
                // members are called on the result.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNDEFINED);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false);
                    return;
                }
                // The update is allowed to proceed explicitly only after every check has passed.
                SetBubbleEvent(true);
            }
            catch (SerialNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);

                // The "Load" user data source may not exist on the form yet. In that case Item
                // throws, and the catch adds it as a short number of size 5 before setting it to
                // "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reads the active form rather than businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The factory call sits outside the try, so a failure here is not caught by this
            // method and the form is never frozen.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNDEFINED);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // Any exception thrown while loading or checking cancels the delete through the
                // catch below.
                if (!udo.CanDelete()) { SetBubbleEvent(false, udo.ErrorDescription); }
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

        /// <summary>
        /// Nothing is checked before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is rebuilt from the loaded record so that the form can be filled from
            // it.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UNDEFINED);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // After the document fills the form, the pick quantities are made read-only.
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception e)
            {
                // Errors here are displayed to the user instead of being passed to SetBubbleEvent.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(e.Message, e, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_PickOrder form type reach this handler.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder");
        }

    }
}
