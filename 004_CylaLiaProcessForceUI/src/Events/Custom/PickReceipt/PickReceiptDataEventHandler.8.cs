/*
 * Handles the data events of the DORBEFEN_PickReceipt form: add, update, delete and load, each
 * before and after the action. Every event works through one lazily created IPickReceipt object,
 * the udo property, which is kept for the life of the handler and reused across events.
 * Before-events clean it, fill it from the form, validate, and push results back to the form; if
 * validation fails they call SetBubbleEvent with false. Serial or batch quantity mismatches also
 * open a selector at the first line with that kind of tracking.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PickReceipt;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four licence-plate data tables. Tables are cleared in array
        /// order, so if an earlier table is missing, Item throws and the tables after it keep their
        /// rows.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] tablesToClear = new[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };

            try
            {
                foreach (var name in tablesToClear)
                {
                    frm.DataSources.DataTables.Item(name).Rows.Clear();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Created on first read through UdoFactoryClass with an empty string and the PickReceipt
        /// object type, then returned on later reads. Because all events share this one object,
        /// each handler calls Clean before loading it from a form.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                }

                return _udo;
            }

            set
            {
                _udo = value;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads the active form rather than businessObjectInfo.CurrentForm, because a
                // before-event runs while that form is still open.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freeze stops the form from redrawing while the document is rebuilt. The
                    // finally block unfreezes it even when validation throws.
                    form.Freeze(true);

                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(form, true);

                    // A false result means the data pushed back to the form did not pass the
                    // document's pre-add checks. ErrorDescription then holds the message shown to
                    // the user.
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (SerialNumberQuantityMissMatchException e)
                {
                    SetBubbleEvent(false, e.Message);
                    // "S" picks the first line managed by serial numbers, so the user lands on a
                    // line they can correct.
                    PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException e)
                {
                    SetBubbleEvent(false, e.Message);
                    PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    // A mismatch exception may arrive wrapped in another exception. The inner
                    // exception is checked so the matching selector still opens; the message shown
                    // is still the outer one.
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }

                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                ((UIUDOBean)udo).AfterAdd(businessObjectInfo.ActionSuccess);
                try
                {
                    form.Freeze(true);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(form, true);

                    // Proposes pick items for every line. The true argument is passed as the
                    // helper expects. The returned flag is used below to decide whether the update
                    // may continue.
                    var isProposedPicks = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);

                    ((PickReceipt)udo).ValidatePickedItemsQuantity();

                    ((UIUDOBean)udo).LoadToForm(form);

                    // The generated picks are written to the form first, so the user can review
                    // them. If none were proposed, the update is stopped without a message.
                    if (!isProposedPicks)
                    {
                        SetBubbleEvent(false);
                        return;
                    }

                    string errorMessage;

                    // Inventory limits are checked only after picks exist, since the check uses
                    // the quantities that were just generated.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out errorMessage))
                    {
                        SetBubbleEvent(false, errorMessage);
                        return;
                    }

                    // This is the last gate. The update goes on only if the data pushed to the
                    // form passes the document's pre-update checks.
                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                }
                catch (SerialNumberQuantityMissMatchException e)
                {
                    SetBubbleEvent(false, e.Message);
                    PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException e)
                {
                    SetBubbleEvent(false, e.Message);
                    PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }

                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // In an after-event the action is already done, so errors here are only shown on
                // the status bar; the event is not cancelled.
                try
                {
                    ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);

                    ((UIUDOBean)udo).LoadToForm(form);

                    try
                    {
                        // Sets the form's "Load" user data source to "1". If Item throws because
                        // the source does not exist yet, it is created as a short number of length
                        // 5 and then set.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        ex.Message,
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(form);

                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The record has just been loaded into the form, so the shared object is
                    // cleaned and rebuilt from it. Then LoadToFormAfterLoad writes its values
                    // back.
                    udo.Clean();

                    ((UIUDOBean)udo).LoadFromForm(form);
                    ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                }
                catch (Exception e)
                {
                    // Load errors are shown to the user through ExceptionHandler rather than
                    // rethrown, so the form stays open.
                    ExceptionHandler.DisplayException(e.Message, e, false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for forms whose FormTypeEx matches the type named in the
                // EnableEvent attribute. The comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
            }
            catch
            {
                throw;
            }
        }
    }
}
