/*
 * Handles SAP Business One form data events for the DORBEFEN_PickOrder form, passing each add,
 * update, delete and load through a pick order document object held in tempUdo. The before-add and
 * before-update handlers build a fresh document from the form, run its validation and cancel the
 * event on failure. A serial or batch quantity mismatch, thrown directly or as an inner exception,
 * also opens a selector on the first line managed by "S" or "B". The after-add and after-update
 * handlers reuse the tempUdo set by the matching before handler, so they depend on that call
 * order. Every handler that touches the form freezes it and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// The event subscription is limited to the DORBEFEN_PickOrder form type, the same value
    /// HandleEvent checks.
    /// </summary>
    [EnableEvent(FormTypeEx: "DORBEFEN_PickOrder")]
    class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Builds a new pick order document from the current form and cancels the add when
        /// LoadToFormBeforeAdd returns false, using the error text as the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form fc = businessObjectInfo.CurrentForm;
            try
            {
                fc.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DorbeFenPickOrder) as  IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(fc, true);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeAdd(fc)))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException e)
            {
                this.SetBubbleEvent(false, e.Message);
                // The selector opens on the first document line whose management type is "S", so
                // the user can correct serial numbers before retrying the add.
                Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException e)
            {
                this.SetBubbleEvent(false, e.Message);
                Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception e)
            {
                // Any other exception still cancels the add, but a serial or batch mismatch
                // wrapped as an inner exception opens the same selector as a direct one.
                this.SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (e.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }

                }
            }
            finally
            {
                // Runs on success and failure alike, so the form is never left frozen after an
                // exception.
                fc.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tempUdo created in OnFormDataAddBefore and passes it whether the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form fc = businessObjectInfo.CurrentForm;
            try
            {
                fc.Freeze(true);
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                fc.Freeze(false);
            }
        }

        /// <summary>
        /// Same flow as OnFormDataAddBefore, except the bubble result is set explicitly in both
        /// branches and no error message is passed on a plain validation failure.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form fc = businessObjectInfo.CurrentForm;
            try
            {
                fc.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DorbeFenPickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(fc,true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(fc))
                {
                    this.SetBubbleEvent(false);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }

            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException e)
            {
                this.SetBubbleEvent(false, e.Message);
                Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException e)
            {
                this.SetBubbleEvent(false, e.Message);
                Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (e.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickOrderHelper.ShowSelector(fc, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }


                }
            }
            finally
            {
                fc.Freeze(false);
            }
        }

        /// <summary>
        /// After the update, the document reloads its values into the form and the "Load" user data
        /// source is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form fc = businessObjectInfo.CurrentForm;
            try
            {
                fc.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(fc);
                // Item throws when the "Load" data source does not exist yet, so the catch creates
                // it as a short number of size 5 and then sets it. Later calls take the first
                // path.
                try
                {
                    fc.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    fc.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
                    fc.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                fc.Freeze(false);
            }
        }

        /// <summary>
        /// Takes the application's active form rather than businessObjectInfo.CurrentForm and
        /// cancels the delete with a message when CanDelete returns false or any exception is
        /// thrown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form fc = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so a failure here is not caught by this handler and the form
            // is not frozen yet.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DorbeFenPickOrder);
            try
            {
                fc.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(fc);
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                fc.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done before a load; all setup happens in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form fc = businessObjectInfo.CurrentForm;
            // A new tempUdo replaces any object left from an earlier add or update on each load.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DorbeFenPickOrder);
            try
            {
                fc.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(fc);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(fc);
                // After a document is loaded, the pick quantity stays read-only until other code
                // enables it.
                Helpers.PickOrderHelper.SetPickQtyEditable(fc,false);
            }
            catch (Exception e)
            {
                // Load errors are only displayed; the handler does not touch the bubble flag
                // because the load has already happened.
                ExceptionHandler.DisplayException(e.Message, e, false);
            }
            finally
            {
                fc.Freeze(false);
            }
        }

        /// <summary>
        /// Filters events to the same form type named in the EnableEvent attribute, returning false
        /// for every other form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
