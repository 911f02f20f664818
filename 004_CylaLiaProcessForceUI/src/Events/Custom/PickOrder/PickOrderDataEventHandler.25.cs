/*
 * Handles data events of the pick order form. Before an add or update, it rebuilds a pick order
 * object from the form, lets the object validate and write back, and cancels the action if that
 * fails. After the add or update, it passes the outcome to the same object. The object is kept in
 * tempUdo between the before and after events, so each after handler relies on its matching before
 * handler having run. When a serial or batch quantity mismatch is thrown, directly or as an inner
 * exception, the selector opens at the first line managed by "S" or "B". After a load, the object
 * writes back to the form and pick quantities become read-only.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;

using System;
using CylaLia.Core.UI;
using CylaLia.Core.Exceptions;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// SetBubbleEvent(false, message) cancels the add and shows the message. The finally
        /// unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "B"));

            }
            catch (Exception ex)
            {
                // Mismatch exceptions wrapped in another exception land here. Only the inner
                // exception type is checked, and only one level deep.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tempUdo set by OnFormDataAddBefore. ActionSuccess tells it whether the add went
        /// through.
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



        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // Unlike the add handler, a failed check cancels without a message, and success
                // sets the bubble flag to true explicitly.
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
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "B"));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo as IPickOrder, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reports the update outcome to the tempUdo built before the update, then writes its state
        /// back into the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);

                // Item throws when the "Load" data source does not exist yet. The catch then
                // creates it as a short number of size 5 and sets it to "1" again.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than CurrentForm from the event info.
            Form form = ConnectionHolder.Application.Forms.ActiveForm as Form;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds the object from the newly loaded form and lets it adjust the form. Errors are
        /// displayed and not rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                sapForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(sapForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(sapForm);
                // Pick quantities stay read-only on a loaded document.
                PickOrderHelper.SetPickQtyEditable(sapForm, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only business object events from the pick order form type are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder");
        }
    }
}
