/*
 * Handles the data events of the pick order form by building a pick order document object from the
 * form's contents and letting it check and fill the form. The Before handlers for add and update
 * veto the action when that object rejects it, and the After handlers pass the outcome back to the
 * same object. The object is carried between them in the shared tempUdo field, so each After
 * handler relies on its matching Before handler having run first on this instance. Serial or batch
 * quantity mismatches, whether thrown directly or wrapped as an inner exception, veto the action
 * and open a selector at the first line that PickOrderHelper returns for "S" or "B".
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {

        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a new object, loads it from the form with LoadFromForm(sboForm, true), then lets
        /// LoadToFormBeforeAdd decide. A false result vetoes the add, using udo.ErrorDescription as
        /// the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var sboForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are written back. The finally
                // block unfreezes it on the early return and on every exception path.
                sboForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_PickOrder_UDO) as API.Documents.PickOrder.IPickOrder;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sboForm,true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(sboForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException serialNumberQuantityMissMatchException)
            {
                // A serial mismatch vetoes the add and opens the selector at the line that
                // GetFirstLineNumManagedBy returns for "S".
                SetBubbleEvent(false, serialNumberQuantityMissMatchException.Message);
                PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));

            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException batchNumberQuantityMissMatchException)
            {
                SetBubbleEvent(false, batchNumberQuantityMissMatchException.Message);
                PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));

            }
            catch (Exception ex)
            {
                // Exceptions other than the two typed mismatches still veto with their message. A
                // mismatch wrapped as the InnerException gets the same selector handling as the
                // typed catches above.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));

                    }

                    if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        /// <summary>
        /// tempUdo must have been set by OnFormDataAddBefore, and ActionSuccess tells it whether
        /// the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Follows the same steps as the add path but uses LoadToFormBeforeUpdate. A false result
        /// vetoes without a message, and success sets the bubble to true explicitly.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(
                    string.Empty, API.Core.ObjectTypes.DORBEFEN_PickOrder_UDO);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sboForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(sboForm))
                {
                    SetBubbleEvent(false);
                    return;
                }
                SetBubbleEvent(true);
                return;
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException serialNumberQuantityMissMatchException)
            {
                SetBubbleEvent(false, serialNumberQuantityMissMatchException.Message);
                PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));

            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException batchNumberQuantityMissMatchException)
            {
                SetBubbleEvent(false, batchNumberQuantityMissMatchException.Message);
                PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));

                    }

                    if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(sboForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reports ActionSuccess to the object from OnFormDataUpdateBefore, then writes the
        /// object's state back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(sboForm);
                // Item("Load") throws when the form has no such user data source yet. The catch
                // then creates it as a short number of size 5, so the value ends up as "1" either
                // way.
                try
                {
                    sboForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    sboForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    sboForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            // Takes the application's active form, not businessObjectInfo.CurrentForm.
            // CreateDocument runs outside the try, so a failure there propagates instead of
            // becoming a veto.
            var sboForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(
                    string.Empty, API.Core.ObjectTypes.DORBEFEN_PickOrder_UDO);
            try
            {
                sboForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sboForm);

                // The delete is vetoed only when udo.CanDelete() returns false. Otherwise the
                // bubble state is left unchanged.
                if (!udo.CanDelete())
                {

                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Loading is not intercepted before it happens.
        /// </summary>
        public override void OnFormDataLoadBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds tempUdo from the loaded form, lets LoadToFormAfterLoad adjust the form, then
        /// makes the pick quantity not editable. Errors are displayed through ExceptionHandler
        /// rather than vetoing anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var sboForm = businessObjectInfo.CurrentForm;
            tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(
                    string.Empty, API.Core.ObjectTypes.DORBEFEN_PickOrder_UDO);
            try
            {
                sboForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sboForm);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(sboForm);
                PickOrderHelper.SetPickQtyEditable(sboForm, false);

            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                sboForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_PickOrder reach the handlers below. Any other
            // form returns false here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
