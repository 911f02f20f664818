/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_PickReceipt" form by
 * keeping one lazily created pick receipt UDO in step with the active form. Each before-handler
 * cleans the shared udo, reloads it from the form, validates it and vetoes the action with
 * SetBubbleEvent(false, message) when a check fails. After-handlers pass ActionSuccess to the udo
 * and refresh the form. A serial or batch quantity mismatch, thrown directly or wrapped one level
 * deep, opens a selector at the first line managed by "S" or "B". Outer catches log and rethrow.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.PickReceipt;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four licence plate data tables in array order. If a table is
        /// missing, Item throws, so tables earlier in the array are already cleared when the
        /// exception is logged and rethrown.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] pickReceiptPlanningItemsDatatables = { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            try
            {
                foreach (string s in pickReceiptPlanningItemsDatatables)
                {
                    frm.DataSources.DataTables.Item(s).Rows.Clear();
                }
            }
            catch (Exception exception)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(exception, frm);
                throw;
            }
        }

        public PickReceiptDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Created on first read through the factory with an empty string and
        /// ObjectTypes.PickReceipt, then reused for every event this handler receives, so one event
        /// can see state left by another. Setting it to null makes the next read create a fresh
        /// document.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = (API.Documents.PickReceipt.IPickReceipt)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickReceipt);
                }

                return _udo;
            }

            set { _udo = value; }
        }

        /// <summary>
        /// Reads the form from the application's ActiveForm, not from businessObjectInfo.
        /// Validation failures are turned into a veto here, so only failures outside the inner try,
        /// such as reading ActiveForm or unfreezing, reach the outer log-and-rethrow.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Clean runs before LoadFromForm so values from an earlier event on the shared
                    // udo do not mix with this form's data.
                    udo.Clean();
                    (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    // A false result vetoes the add and shows the udo's ErrorDescription to the
                    // user.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException sn_ex)
                {
                    SetBubbleEvent(false, sn_ex.Message);
                    // Points the selector at the first line whose item is managed by "S", so the
                    // user lands on a line that needs serial numbers.
                    Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException bn_ex)
                {
                    SetBubbleEvent(false, bn_ex.Message);
                    Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception exc_)
                {
                    SetBubbleEvent(false, exc_.Message);
                    // Only the direct inner exception is checked, so a mismatch nested two levels
                    // deep gets the veto message but no selector.
                    if (exc_.InnerException != null)
                    {
                        if(exc_.InnerException is SerialNumberQuantityMissMatchException)
                            Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        if(exc_.InnerException is BatchNumberQuantityMissMatchException)
                            Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
                finally
                {
                    // Runs on every path, so the form is never left frozen after a veto or an
                    // exception.
                    form.Freeze(false);
                }
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }

        /// <summary>
        /// Does not reload the udo; it relies on the state loaded by OnFormDataAddBefore and passes
        /// ActionSuccess so AfterAdd can tell whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                API.Core.UIUDOBean udoBean = (API.Core.UIUDOBean)udo;
                udoBean.AfterAdd(businessObjectInfo.ActionSuccess);
                try
                {
                    frm.Freeze(true);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }

        /// <summary>
        /// The order matters: clean, load from the form, generate pick items, validate picked
        /// quantities, then write back to the form. The write-back happens before the generation
        /// result is checked, so the form shows the generated items even when the update is vetoed.
        /// Unlike the add handler, this one does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    udo.Clean();
                    (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    bool resultOfGeneratingPickItems = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                    (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    // The veto carries no message here; any text is left to the generation step.
                    if (!resultOfGeneratingPickItems)
                    {
                        SetBubbleEvent(false);
                        return;
                    }

                    string allerrors;
                    // Gathers every inventory limit breach into one allerrors string, so the user
                    // sees them all in a single veto.
                    if (!Custom.PickReceipt.PickReceiptEventHandler.ValidateInventoryLimits(udo, out allerrors))
                    {
                        SetBubbleEvent(false, allerrors);
                        return;
                    }

                    // The final before-update check runs only after pick item generation and the
                    // inventory limits have passed.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException sn_ex)
                {
                    SetBubbleEvent(false, sn_ex.Message);
                    Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException bn_ex)
                {
                    SetBubbleEvent(false, bn_ex.Message);
                    Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception exc_)
                {
                    SetBubbleEvent(false, exc_.Message);
                    if (exc_.InnerException != null)
                    {
                        if (exc_.InnerException is SerialNumberQuantityMissMatchException)
                            Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        if (exc_.InnerException is BatchNumberQuantityMissMatchException)
                            Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }





        /// <summary>
        /// Passes ActionSuccess to AfterUpdate, then reloads the form from the udo and sets the
        /// "Load" flag. Errors inside go to the status bar as short error messages and are not
        /// rethrown, so the outer catch only sees failures in reading CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sourceForm = businessObjectInfo.CurrentForm;
                try
                {
                    API.Core.UIUDOBean udoBean = udo as API.Core.UIUDOBean;
                    udoBean.AfterUpdate(businessObjectInfo.ActionSuccess);
                    udoBean.LoadToForm(sourceForm);
                    
                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet; the
                        // catch then creates it as a short number of size 5 and sets the same
                        // value.
                        sourceForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        sourceForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).Value = "1";
                    }
                    
                }
                catch (Exception exx)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exx.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }


        }



        /// <summary>
        /// Reloads the udo from the form without the extra flag used on add and update, then asks
        /// CanDelete. Any exception also vetoes the delete, using its message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sourceForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    sourceForm.Freeze(true);
                    udo.Clean();
                    (udo as API.Core.UIUDOBean).LoadFromForm(sourceForm);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception exx)
                {
                    SetBubbleEvent(false, exx.Message);
                }
                finally
                {
                    sourceForm.Freeze(false);
                }
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }

        /// <summary>
        /// The try block is empty, so this handler changes nothing before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the udo from the freshly loaded form, then lets LoadToFormAfterLoad adjust the
        /// form. Errors are shown through ExceptionHandler with false, and the load itself is not
        /// undone.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sourceForm = businessObjectInfo.CurrentForm;
                try
                {
                    sourceForm.Freeze(true);
                    udo.Clean();
                    (udo as API.Core.UIUDOBean).LoadFromForm(sourceForm);
                    ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(sourceForm);
                }
                catch (Exception exx)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(exx.Message, exx, false);
                }
                finally
                {
                    sourceForm.Freeze(false);
                }
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }

        /// <summary>
        /// Accepts only events whose FormTypeEx matches "DORBEFEN_PickReceipt" exactly, the same
        /// string given in EnableEvent. string.Equals is case-sensitive, so any other casing
        /// returns false. A null FormTypeEx throws, which is logged and rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
            }
            catch(Exception x)
            {
                ProcessForce.UI.Diagnostics.Log.Logger.Warning(x, businessObjectInfo);
                throw;
            }
        }
    }
}
