/*
 * Handles SAP Business One data events (add, update, delete, load) for forms of type
 * "DORBEFEN_PickOrder". Each before-add, before-update, before-delete and after-load handler
 * builds a new pick order document through UdoFactoryClass, fills it from the form and stores it
 * in tempUdo; a failed check cancels the event through SetBubbleEvent(false, ...). The after-add
 * and after-update handlers reuse that tempUdo, so they depend on the matching before-handler
 * having run first on this instance. Serial or batch quantity mismatch exceptions, thrown directly
 * or wrapped as an inner exception, open a selector on the first line managed by serial ("S") or
 * batch ("B"). The add, update, delete and after-load handlers freeze the form while working and
 * unfreeze it in finally.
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
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, using udo.ErrorDescription as
        /// the message; otherwise the bubble flag is left unchanged and the add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is created on every add attempt, so tempUdo holds only the values
                // the form had at this attempt.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // "S" selects the first serial-managed line, so the selector opens where the
                // quantity mismatch can be corrected.
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
                // A mismatch can arrive wrapped in another exception; the inner exception is
                // checked so the selector still opens, while the message shown is the outer one.
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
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
        /// <summary>
        /// Requires tempUdo from OnFormDataAddBefore; ActionSuccess tells the document whether the
        /// save actually succeeded.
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPickOrder);
                
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // Unlike the add path, both branches set the bubble flag explicitly, and a
                // rejection carries no message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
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
        /// <summary>
        /// After the update, the form is reloaded from the document, and the "Load" user data
        /// source is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // Item throws when "Load" does not exist yet; the catch creates it as a short
                // number of size 5 and then sets it, so the flag is set on either path.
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
            // Takes the active form instead of businessObjectInfo.CurrentForm, and the document is
            // created outside the try, so a factory failure here is not caught by this handler.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPickOrder);
            
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete cancels the delete, using the error description as
                // the message.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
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
        /// Runs after a record is shown: rebuilds the document from the form, lets it adjust the
        /// form, then makes pick quantity non-editable. Errors are only displayed, because the load
        /// has already happened and there is nothing to cancel.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.DisplayException(e.Message, e, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts these handlers to the pick order form type; other forms are not handled
            // here.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder");
        }
    }
}
