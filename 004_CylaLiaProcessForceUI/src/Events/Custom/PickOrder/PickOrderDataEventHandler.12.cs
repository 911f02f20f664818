/*
 * Handles data events for forms of type "DORBEFEN_PickOrder". Before an add or update, it builds a
 * new pick order document from the factory, fills it from the form and validates it; a failure
 * cancels the event through SetBubbleEvent(false, message). Serial or batch quantity mismatches
 * also open a selector for the first affected line. The After handlers reuse the document held in
 * tempUdo, so the matching Before handler must run first. Each handler freezes the form and
 * unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Extensions.Documents.PickOrder;
using CylaLia.Resource.Core.Extensions;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
            : base()
        {
        }

        #region FormEvents

        /// <summary>
        /// Validates a new pick order before it is added. If LoadToFormBeforeAdd returns false, the
        /// add is cancelled and the form stays open.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // The form is frozen while the document reads and writes many fields. The finally
                // block always unfreezes it, even after an exception.
                form.Freeze(true);
                // A new document is created for each attempt, so no state carries over from an
                // earlier event. It is stored in tempUdo so OnFormDataAddAfter can use it.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException exc)
            {
                base.SetBubbleEvent(false, exc.Message);
                // The "S" code goes with the serial-number mismatch. ShowSelector opens on the
                // first line with that code, so the user can correct the quantities.
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException exc)
            {
                base.SetBubbleEvent(false, exc.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                // A mismatch can also arrive wrapped as an inner exception. Only one level of
                // nesting is checked, and the selector opens only for the two known mismatch
                // types.
                base.SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the add result to AfterAdd on the document built in OnFormDataAddBefore. A null
        /// tempUdo here would throw.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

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

        /// <summary>
        /// Works the same way as the add check but calls LoadToFormBeforeUpdate. The bubble flag is
        /// set explicitly in both branches.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false);
                else
                    base.SetBubbleEvent(true);
            }
            catch (SerialNumberQuantityMissMatchException exc)
            {
                base.SetBubbleEvent(false, exc.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException exc)
            {
                base.SetBubbleEvent(false, exc.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an update, the document is told the result and then written back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source is missing. The catch then adds it
                // as a short number of size 5 and sets it, so the value "1" is set either way.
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

        /// <summary>
        /// Takes the form from the application's active form, not from businessObjectInfo. The
        /// document is created outside the try block, so an error from the factory is not caught
        /// here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);

            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete()) base.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception exc)
            {
                base.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds the document from the form that was just loaded and lets it update the form. It
        /// then locks the pick quantity field.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);

            try
            {
                form.Freeze(true);

                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception exc)
            {
                // Errors are shown to the user instead of cancelling the event, because the load
                // has already happened.
                ExceptionHandler.DisplayException(exc.Message, exc, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion FormEvents

        /// <summary>
        /// Limits this handler to forms whose type matches the one named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder"; ;
        }
    }
}
