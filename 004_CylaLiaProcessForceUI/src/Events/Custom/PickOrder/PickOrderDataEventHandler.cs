/*
 * Handles the add, update, delete and load data events of the pick order form. Each Before handler
 * builds a pick order document through the factory, fills it from the form and runs its checks,
 * cancelling the action with SetBubbleEvent(false, ...) when they fail. The add and update After
 * handlers reuse the tempUdo instance their Before handler stored, so they depend on that handler
 * having run first. The form is frozen during each handler and unfrozen in finally. Serial or
 * batch quantity mismatches, thrown directly or one level down as an inner exception, open a
 * selector on a matching line.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler() { }
        /// <summary>
        /// Fills tempUdo from the form with the second argument true, then lets LoadToFormBeforeAdd
        /// validate it and write back. A false result cancels the add with udo.ErrorDescription as
        /// the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form even after a catch block has run, so the
                // form does not stay frozen.
                sapForm.Freeze(true);
                // A new document replaces whatever tempUdo held, and OnFormDataAddAfter works on
                // this instance.
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(sapForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Documents.PickReceipt.SerialNumberQuantityMissMatchException se)
            {
                // Cancels the add and opens the selector for the line returned by
                // GetFirstLineNumManagedBy with "S".
                SetBubbleEvent(false, se.Message);
                PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (Documents.PickReceipt.BatchNumberQuantityMissMatchException se)
            {
                // Same as the serial case, but the line is looked up with "B".
                SetBubbleEvent(false, se.Message);
                PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                // Any other failure also cancels. The mismatch exceptions can arrive wrapped, so
                // only the direct InnerException is checked, one level deep.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the add's ActionSuccess flag to AfterAdd on the document built in
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Follows the add flow, but sets the bubble flag explicitly either way. A failed
        /// LoadToFormBeforeUpdate cancels without a message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(sapForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(sapForm))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (Documents.PickReceipt.SerialNumberQuantityMissMatchException se)
            {
                SetBubbleEvent(false, se.Message);
                PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (Documents.PickReceipt.BatchNumberQuantityMissMatchException se)
            {
                SetBubbleEvent(false, se.Message);
                PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(sapForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// After AfterUpdate, writes the document back to the form and sets the user data source
        /// "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(sapForm);
                // Item throws when "Load" does not exist yet. The bare catch then creates it as a
                // short number of size 5 and sets it. Any other failure from Item also lands here.
                try
                {
                    sapForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    sapForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    sapForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form instead of businessObjectInfo.CurrentForm.
            var sapForm = ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so a factory failure here is not turned into a cancelled
            // delete.
            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPickOrder);
            try
            {
                sapForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(sapForm);
                // Deletion is cancelled, with udo.ErrorDescription as the message, when
                // udo.CanDelete() returns false.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception exc)
            {
                // Any exception while reading the form or checking also cancels the delete.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is checked before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Rebuilds tempUdo from the loaded form, lets LoadToFormAfterLoad adjust it, then makes
        /// the pick quantity read-only.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPickOrder);
            try
            {
                sapForm.Freeze(true);

                (tempUdo as UIUDOBean).LoadFromForm(sapForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(sapForm);
                PickOrderHelper.SetPickQtyEditable(sapForm, false);
            }
            catch (Exception ex)
            {
                // The load has already happened, so errors are only displayed; no bubble flag is
                // set.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// The match is an exact, case-sensitive string comparison against FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_PickOrder form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }

    }
}
