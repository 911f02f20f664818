/*
 * Handles SAP Business One form data events (add, update, delete, load) for the DORBEFEN_PickOrder
 * form type by routing form contents through a pick order document object. Each handler builds the
 * document through UdoFactoryClass, fills it from the form and lets it validate or write values
 * back, passing false to SetBubbleEvent to stop the action when that fails. The tempUdo field is
 * shared: OnFormDataAddBefore and OnFormDataUpdateBefore assign it, and the matching After
 * handlers call AfterAdd or AfterUpdate on it, so an After event relies on its Before having run
 * on this instance. Serial or batch quantity mismatches open a selector positioned on the first
 * line managed by serial ("S") or batch ("B"). Every handler freezes the form while working and
 * unfreezes it in finally.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {

        }

        /// <summary>
        /// Runs before an add; the add goes ahead only if the freshly loaded document accepts the
        /// form and writes its values back without throwing.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // A new document is created on every add, so values from an earlier add or update
                // are not reused.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException suex)
            {
                // The add is stopped first, then the selector opens at the first serial-managed
                // line so the user can correct the quantities.
                SetBubbleEvent(false, suex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bnuex)
            {
                SetBubbleEvent(false, bnuex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

                // A mismatch wrapped in another exception still opens the right selector; only the
                // direct inner exception is checked, not deeper nesting.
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
                // Unfreezing in finally keeps the form from staying frozen when validation throws.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the add result to the document built in OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Mirrors the add check for updates, with the same mismatch handling.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // Unlike the add path, the update path sets the bubble flag explicitly in both
                // outcomes and passes no message when the document rejects the update.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (SerialNumberQuantityMissMatchException suex)
            {
                SetBubbleEvent(false, suex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bnuex)
            {
                SetBubbleEvent(false, bnuex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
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
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an update the document is told the outcome and then rewrites its values onto the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet; the catch then
                // creates it as a short number of size 5 and sets it, so after this block the flag
                // always holds "1".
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
        /// Runs before a delete and stops it when CanDelete returns false or anything throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form rather than from
            // businessObjectInfo.
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception here is not turned into a
            // stopped delete with a message.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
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
        /// After a record loads, a fresh document is filled from the form, lets LoadToFormAfterLoad
        /// adjust the form, and the pick quantity is made non-editable.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                // Load errors go to the exception handler with ShowError false; the load itself is
                // not stopped, and the pick quantity lock is skipped if an earlier step threw.
                Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, ShowError: false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_PickOrder form type are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }

    }
}
