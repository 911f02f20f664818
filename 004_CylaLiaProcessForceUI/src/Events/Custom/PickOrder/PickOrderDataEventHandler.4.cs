/*
 * Validates and persists pick order form data during the form's add, update, delete and load
 * events, and filters events to one form type. Each before handler builds a fresh pick order
 * document in the shared tempUdo field and fills it from the form. The matching after handler
 * reuses that same instance, so it depends on the before handler having run first for the same
 * action. Before add and before update, a serial or batch quantity mismatch cancels the action and
 * opens a selector on the first affected line. Every handler freezes the form while it works and
 * unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [LogParams]
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add whenever the document refuses the form data or any exception escapes.
        /// The document stays in tempUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze is undone in the finally block, so an exception cannot leave the form
                // frozen.
                sapForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sapForm, true);
                // A false result cancels the add and reports an error description. No explicit
                // true is set on success.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // The "S" passed here pairs with the serial mismatch, so the selector opens on the
                // first line managed that way.
                CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Same recovery as the serial case, but "B" selects the first line tied to the
                // batch mismatch.
                CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                // The mismatch exceptions may arrive wrapped in another exception. The inner
                // exception is checked so the same selector still opens; any other failure only
                // cancels with its message.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (ex.InnerException is ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the add outcome to the document built in OnFormDataAddBefore and changes nothing
        /// else on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore for updates. Unlike the add path, it sets the bubble flag
        /// explicitly on both outcomes, and a refusal cancels without a message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sapForm, true);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(sapForm))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (ex.InnerException is ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.ShowSelector(sapForm, tempUdo, CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reports the update outcome to the tempUdo built before the update, then loads the
        /// document's state back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(sapForm);
                // Sets the "Load" user data source to "1". Item throws when that source does not
                // exist yet, so the catch creates it (short number, size 5) on first use and then
                // sets it.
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

        /// <summary>
        /// Reads the active form rather than the event's CurrentForm. The document is created
        /// before the try, so a failure there is not caught and does not cancel the delete. Any
        /// exception inside the try cancels the delete with its message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder);
            try
            {
                sapForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sapForm);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Intentionally empty: loading needs no check before it runs.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds tempUdo from the loaded form and applies the document's post-load changes. It
        /// then makes the pick quantity non-editable. Errors are displayed rather than rethrown,
        /// since a completed load cannot be cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms whose type equals the same string given to EnableEvent are
        /// handled; every other form type is ignored.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
