/*
 * Handles data events for the pick order form. Before an add or update it builds a new pick order
 * document from the form and lets the document validate and write back to the form. If that fails,
 * it cancels the event with a message. Serial or batch quantity mismatches, whether thrown
 * directly or wrapped as an inner exception, also cancel the event and open the selector on a
 * matching line. The before handlers store their document in the inherited tempUdo field, and the
 * matching after handlers reuse that same instance. Each handler freezes the form while it works
 * and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.Database.Helpers;
using CylaLia.ProcessForce.UI.Forms.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// The same form type string is compared again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// The add is cancelled with the document's ErrorDescription when LoadToFormBeforeAdd
        /// returns false. Any exception cancels it with the exception's message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document replaces tempUdo on every attempt, and OnFormDataAddAfter later
                // reads this same instance.
                tempUdo = UdoFactoryClass.CreateDocument<CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder>();
                (tempUdo as UIUDOBean).LoadFromForm(form, loadSubAsObject: true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                // The "S" code is paired with the serial mismatch and "B" with the batch mismatch.
                // The selector opens at the first line that GetFirstLineNumManagedBy returns for
                // that code.
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                // A mismatch can arrive wrapped in another exception, so the inner exception's
                // type is checked to still open the selector. Exceptions of other types only
                // cancel with their message.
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
            }
            finally
            {
                // Unfreezing in finally restores the form whether the event succeeded, was
                // cancelled or threw.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // ActionSuccess tells the document whether the add actually went through.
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument<CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder>();
                (tempUdo as UIUDOBean).LoadFromForm(form, loadSubAsObject: true);
                // Unlike the add path, success sets the bubble flag to true explicitly, and
                // failure cancels without a message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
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
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Marks the "Load" user data source as "1". If the source does not exist yet,
                    // Item throws, so the catch adds it as a short number of size 5 and then sets
                    // it.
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
            // Delete takes the application's active form rather than
            // businessObjectInfo.CurrentForm, and creates the document before the try.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = UdoFactoryClass.CreateDocument<CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder>();
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete cancels the deletion with the document's
                // ErrorDescription. Any exception cancels it with its message.
                if (tempUdo.CanDelete() == false)
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing needs to happen before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Builds a separate document from the loaded form and lets it adjust the form after the
        /// load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument<CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder>();
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Pick quantities are made read-only once a record has been loaded.
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (System.Exception ex)
            {
                // Errors are displayed here instead of cancelling the event.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly equals "DORBEFEN_PickOrder" are handled, and the
            // comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
