/*
 * Handles the data events of the form whose type is "DORBEFEN_PickOrder" in the SAP Business One
 * UI. Before an add or update, it builds a pick order document through the factory, fills it from
 * the form and runs the pre-save step. A failed step cancels the action with SetBubbleEvent(false,
 * ...). A serial or batch quantity mismatch also opens a selector on the first line that needs
 * one. The after-add and after-update handlers reuse the tempUdo stored by the matching
 * before-handler, so they depend on that handler having run first. Every handler that touches the
 * form freezes it and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Helpers;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.API.Documents.PickReceipt;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler() : base()
        { }

        /// <summary>
        /// Runs before the add is committed and can veto it. The document built here stays in
        /// tempUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Here the result is cast to IPickOrder. The update, delete and load paths keep
                // the factory result as it is returned.
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;

                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result from the pre-add load cancels the add and shows the error
                // description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);

            }
            catch (SerialNumberQuantityMissMatchException snEx)
            {
                // Cancels the add, then opens the selector on the first line managed by serial
                // numbers ("S").
                SetBubbleEvent(false, snEx.Message);

                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException snEx)
            {
                // The same as the serial case, but the selector opens on the first line managed by
                // batches ("B").
                SetBubbleEvent(false, snEx.Message);

                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // A mismatch that arrives wrapped as an inner exception gets the same selector.
                // The serial check and the batch check are separate ifs.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                // Runs on success, on cancel and on exceptions, so the form never stays frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document created in OnFormDataAddBefore, so the after-add
        /// step knows whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Replaces any earlier tempUdo, so OnFormDataUpdateAfter acts on the document
                // loaded for this update.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // Unlike the add path, success sets the bubble flag to true explicitly, and
                // failure cancels with no message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (SerialNumberQuantityMissMatchException snEx)
            {
                SetBubbleEvent(false, snEx.Message);

                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException snEx)
            {
                SetBubbleEvent(false, snEx.Message);

                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After the update step, the document is written back to the form. The "Load" user data
        /// source is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // If setting the value fails, the catch treats "Load" as missing, adds it as a
                // short number of size 5 and sets it again.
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
            // Takes the application's active form rather than businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // The delete goes ahead only when CanDelete returns true. Otherwise it is
                // cancelled with the error description.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception raised while loading or checking cancels the delete and shows its
                // message.
                SetBubbleEvent(false, ex.Message);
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
        /// After a record loads, the document is filled from the form and its after-load state is
        /// written back. The pick quantity is then made non-editable.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                // Load errors are shown through ExceptionHandler rather than cancelling an event.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits this handler to events from the "DORBEFEN_PickOrder" form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
