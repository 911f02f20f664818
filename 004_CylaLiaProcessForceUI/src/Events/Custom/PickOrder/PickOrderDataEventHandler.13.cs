/*
 * Handles the SAP Business One form data events (add, update, delete, load) for the form type
 * "DORBEFEN_PickOrder" by passing the form's data through a pick order document object. Before
 * add, update and delete it builds a new document from the factory, loads it from the form and
 * cancels the event through SetBubbleEvent(false) when the document's checks fail or throw. The
 * after-add and after-update handlers reuse the tempUdo set by the matching before-handler, so
 * that before-handler must have run first. Each handler that touches the form freezes it and
 * unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Validates a new pick order before it is saved and cancels the add on failure. On a
        /// serial or batch quantity mismatch it also opens a selector at the first line managed by
        /// "S" or "B".
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try block so that the finally block can always unfreeze
            // it.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is made on every add, so values from an earlier event do not
                // carry over. Keeping it in tempUdo lets OnFormDataAddAfter finish the same
                // object.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the error
                // description becomes the message.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException smmEx)
            {
                // The add is cancelled first, then the selector opens at the line that
                // GetFirstLineNumManagedBy returns for "S".
                SetBubbleEvent(false, smmEx.Message);
                ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                    Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException smmEx)
            {
                SetBubbleEvent(false, smmEx.Message);
                ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                    Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (System.Exception ex)
            {
                // The mismatch exceptions can also arrive wrapped in another exception. Only the
                // direct InnerException is tested, so a mismatch nested two levels deep cancels
                // the add but opens no selector.
                SetBubbleEvent(false,ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException as API.Documents.PickReceipt.SerialNumberQuantityMissMatchException != null)
                    {
                        ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                            Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (ex.InnerException as API.Documents.PickReceipt.BatchNumberQuantityMissMatchException != null)
                    {
                        ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                            Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                // The form is unfrozen on every path, including after a caught exception.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the tempUdo built in OnFormDataAddBefore, so the document knows
        /// whether the add went through. Nothing is caught here, so an exception propagates after
        /// the form is unfrozen.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Works like the add check, but a failed LoadToFormBeforeUpdate cancels the update without
        /// a message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // The bubble flag is set in both branches, so a passing check explicitly lets the
                // update proceed.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form)){
                    SetBubbleEvent(false);
                }
                else
                {
                    SetBubbleEvent(true);
                }

            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException smmEx)
            {
                SetBubbleEvent(false, smmEx.Message);
                ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                    Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException smmEx)
            {
                SetBubbleEvent(false, smmEx.Message);
                ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                    Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException as API.Documents.PickReceipt.SerialNumberQuantityMissMatchException != null)
                    {
                        ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                            Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (ex.InnerException as API.Documents.PickReceipt.BatchNumberQuantityMissMatchException != null)
                    {
                        ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(form, tempUdo,
                            Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an update, hands the result to the document, reloads the form from it and then
        /// sets the "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(form);
                // Item is expected to throw when "Load" does not exist yet. In that case the catch
                // adds it as a short number of length 5 and sets the value, so the first update
                // creates it and later updates only set it.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Checks whether the pick order may be deleted. It reads the application's active form
        /// rather than businessObjectInfo.CurrentForm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so an exception from the factory
            // escapes this handler instead of cancelling the delete.
            tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled and udo's ErrorDescription
                // becomes the message.
                if (!(udo.CanDelete()))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                // Any exception while loading or checking also cancels the delete.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Nothing is done before a pick order is loaded.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Once a record is shown, it builds a document from the form, lets it write its values
        /// back and makes the pick quantity read-only. Errors here are only displayed, since the
        /// load has already happened and cannot be cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                ProcessForce.UI.Events.Helpers.PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Claims only events from the same form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
