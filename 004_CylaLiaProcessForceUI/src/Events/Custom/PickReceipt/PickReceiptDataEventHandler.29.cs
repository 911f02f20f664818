  /*
   * Handles data events for the pick receipt form. Before an add, update or delete, each handler
   * reloads a shared document object from the active form, runs its checks and cancels the event
   * with a message when they fail. After an add, update or load, the handlers pass the outcome to
   * the same object and refresh the form. A serial or batch quantity mismatch, whether thrown
   * directly or wrapped as an inner exception, cancels the action and opens a selector at the
   * first line managed by serial ("S") or batch ("B"). HandleEvent limits the handler to forms of
   * type "DORBEFEN_PickReceipt".
   */
  using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Created by the factory on first read, then reused across events, so its state carries
        /// over between them. That is why each handler calls Clean before loading the form into it.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPPRC);
                return _udo;
            }
            set { _udo = value; }
        }

        /// <summary>
        /// Empties the rows of the four licence plate data tables in order. If one table is
        /// missing, Item throws, and the tables before it stay cleared.
        /// </summary>
        public static void ClearLicencePlateDataTables(SAPbouiCOM.Form frm)
        {
            try
            {
                var dataTableNames = new[]
                {
                    "LPLHeader",
                    "LPLItems",
                    "LPLBatchNumbers",
                    "LPLSerialNumbers"
                };
                foreach (var dataTableName in dataTableNames)
                {
                    frm.DataSources.DataTables.Item(dataTableName).Rows.Clear();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than businessObjectInfo.CurrentForm, and the catch and
            // finally blocks below also use it.
            SAPbouiCOM.Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezes the form while the document reads and writes it; the finally block
                // unfreezes it even when a step throws.
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // A false result cancels the add and shows the document's own error text.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch(SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // The selector opens after the event is cancelled, at the first serial-managed
                // line, so the user can correct the serial numbers before saving again.
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                // Mismatches can also arrive wrapped inside another exception, so the inner
                // exception is checked for both kinds and the matching selector is opened.
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
            finally
            {
                frm.Freeze(false);
            }
            
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
                (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                try
                {
                    frm.Freeze(true);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
            
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // Builds or removes pick items for every line. A false result cancels the update
                // below with no message.
                var generatedOrDeleted = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(frm);

                if (!generatedOrDeleted)
                {
                    SetBubbleEvent(false);
                }
                else
                {
                    // Inventory limits are checked only after item generation succeeds, and a
                    // failure cancels the update with the error text it returns.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out var error))
                    {
                        SetBubbleEvent(false, error);

                    }
                    else if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo,
                    (PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S")));

            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo,
                    (PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B")));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo,
                            (PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S")));
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo,
                            (PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B")));
                }
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);

                try
                {
                    // Marks the form through the "Load" user data source. If reading it throws,
                    // the source is assumed missing and is created as a short number of size 5,
                    // then set.
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch(Exception e)
            {
                // The update has already happened at this point, so errors go to the status bar
                // instead of cancelling the event.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs before a load; all loading work happens in the after-load handler.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception e)
            {
                // Errors after a load are displayed and not rethrown, and the finally block still
                // unfreezes the form.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(e.Message, e, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }




        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive comparison, the same form type named in the class
            // attribute.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt"));
        }
    }

}
