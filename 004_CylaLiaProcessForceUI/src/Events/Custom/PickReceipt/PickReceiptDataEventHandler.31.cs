/*
 * Handles data events of the pick receipt form. Before add, update and delete, it reloads a cached
 * pick receipt document from the form, runs its checks and cancels the event through
 * SetBubbleEvent(false, ...) when they fail. After add, update and load, it passes the outcome to
 * the document and writes the document back to the form. The lazily created udo property is reused
 * across events, so every handler calls Clean before LoadFromForm, except after add and after
 * update. A serial or batch quantity mismatch, raised directly or as an inner exception, opens the
 * selector at the first line managed by "S" or "B". HandleEvent restricts all of this to the pick
 * receipt form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Custom.CustomFunctionalities;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceipt.PickReceiptValidation;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PickReceiptClass = CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Created on first access and kept for the life of the handler, so add, update, delete and
        /// load all work on one instance.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otDocumentPickReceipt);
                return _udo;
            }
            set => _udo = value;
        }

        /// <summary>
        /// Clears only the rows of the four licence plate tables; their columns stay.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] dataTables =
            {
                "LPLHeader",
                "LPLItems",
                "LPLBatchNumbers",
                "LPLSerialNumbers"
            };
            foreach (string s in dataTables)
            {
                frm.DataSources.DataTables.Item(s).Rows.Clear();
            }
        }
        /// <summary>
        /// Reads the active form rather than businessObjectInfo.CurrentForm. If LoadToFormBeforeAdd
        /// returns false, the add is cancelled with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            {
                try
                {
                    frm.Freeze(true);
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm, true);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    return;
                }
                catch (SerialNumberQuantityMissMatchException e)
                {
                    // The add is cancelled first, then the selector opens at the first
                    // serial-managed line.
                    SetBubbleEvent(false, e.Message);
                    PickReceiptHelper.ShowSelector(frm, udo,
                        PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    return;
                }
                catch (BatchNumberQuantityMissMatchException e)
                {
                    SetBubbleEvent(false, e.Message);
                    PickReceiptHelper.ShowSelector(frm, udo,
                        PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    return;
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    // Mismatches wrapped in another exception are found only one level deep
                    // through InnerException. Both checks run, but an exception has a single inner
                    // type, so at most one selector opens.
                    if (e.InnerException != null)
                    {
                        if (e.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(frm, udo,
                                PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }

                        if (e.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(frm, udo,
                                PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }

                    return;
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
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

        /// <summary>
        /// Order matters here. Pick items are generated for all lines and the picked quantities are
        /// validated. The document is written back to the form before result is checked, so
        /// generated lines reach the form even when the update is then cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);

                var result = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                #region EndValidation
                (udo as PickReceiptClass).ValidatePickedItemsQuantity();
                #endregion
                (udo as UIUDOBean).LoadToForm(frm);
                // A failed generation cancels the update without a message.
                if (!result)
                {
                    SetBubbleEvent(false);
                    return;
                }

                // Inventory limits are checked only after generation succeeds. Their message is
                // shown when the update is cancelled.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out var errovMessage))
                {
                    SetBubbleEvent(false, errovMessage);
                    return;
                }
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickReceiptHelper.ShowSelector(frm, udo,
                    PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickReceiptHelper.ShowSelector(frm, udo,
                    PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(frm, udo,
                            PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }

                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(frm, udo,
                            PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);
                try
                {
                    // Marks the form with "Load" = "1". If the user data source cannot be read,
                    // the catch adds it as a short number of size 5 and then sets it.
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception e)
            {
                // At this stage errors are only shown on the status bar, since nothing is
                // cancelled after the update.
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            {
                try
                {
                    frm.Freeze(true);
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm);

                    // CanDelete alone decides whether the delete goes ahead, and the document's
                    // ErrorDescription explains a refusal.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }

                    return;
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Nothing is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a load, the document is rebuilt from the form and LoadToFormAfterLoad writes its
        /// state back. Errors are displayed through ExceptionHandler, and nothing is cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            {
                try
                {
                    frm.Freeze(true);
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm);
                    (udo as UIUDOBean).LoadToFormAfterLoad(frm);
                    return;
                }
                catch (Exception e)
                {
                    ExceptionHandler.DisplayException(e.Message, e, false);
                    return;
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is ordinal and case-sensitive, so only the exact form type is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
