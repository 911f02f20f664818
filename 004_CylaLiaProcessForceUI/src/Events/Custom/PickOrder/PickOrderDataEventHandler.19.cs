/*
 * Handles add, update, delete and load data events for pick order forms whose type is
 * "DORBEFEN_PickOrder". Each before-add, before-update, before-delete and after-load handler
 * builds a new pick order document from the factory into the shared tempUdo field and fills it
 * from the form. Before-add and before-update write it back to the form; a false result or
 * exception vetoes the event through SetBubbleEvent(false). The after-add and after-update
 * handlers reuse the tempUdo left by their before handler, so that call order matters. Each
 * handler that freezes the form unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    [DebugWithMethodNameExtreme]
    [WarningWithExceptionExtreme]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Keeps the base ApplicationDataEvent setup unchanged.
        /// </summary>
        public PickOrderDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Builds a fresh pick order document so that values from an earlier event don't
                // carry into this add.
                this.tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ptPickOrder) as IPickOrder;
                (tempUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add and shows the udo field's error description.
                if (!(tempUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException Ex)
            {
                // A serial number mismatch cancels the add and opens the selector on the first
                // line whose management flag is "S", so the user can correct it.
                this.SetBubbleEvent(false, Ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo,
                    PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException Ex)
            {
                // Does the same for batch mismatches, using the "B" flag.
                this.SetBubbleEvent(false, Ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo,
                    PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));

            }
            catch (Exception Ex)
            {
                // Any other failure cancels the add with its message. Mismatch exceptions that
                // arrive wrapped as the inner exception still open the matching selector.
                this.SetBubbleEvent(false, Ex.Message);
                if (Ex.InnerException != null)
                {
                    if (Ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo,
                            PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (Ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo,
                            PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                // Runs on success and on every exception, so the form never stays frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the add's outcome to the document built in OnFormDataAddBefore. If that handler
        /// never set tempUdo, the cast gives null and this call throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (this.tempUdo as ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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

                // Builds a new document for each update, as the add path does.
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ptPickOrder);

                (tempUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // Unlike the add path, this sets the bubble result explicitly both ways and passes
                // no message on failure.
                if (!(tempUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }

            }
            catch (SerialNumberQuantityMissMatchException Ex)
            {
                // The mismatch handling here matches the add path: cancel, then open the selector
                // on the first serial ("S") or batch ("B") line.
                this.SetBubbleEvent(false, Ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo,
                    PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException Ex)
            {
                this.SetBubbleEvent(false, Ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo,
                    PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));
            }
            catch (Exception Ex)
            {
                this.SetBubbleEvent(false, Ex.Message);
                if (Ex.InnerException != null)
                {
                    if (Ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, this.tempUdo,
                            PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
                    }
                    if (Ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, this.tempUdo,
                            PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reports the update outcome to the tempUdo set in OnFormDataUpdateBefore, then reloads
        /// the form from that document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (this.tempUdo as ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.tempUdo as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "1". If reading the item throws, taken here
                // to mean the source doesn't exist yet, it creates it as a short number of size 5
                // and then sets it.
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

        /// <summary>
        /// Takes the application's active form instead of businessObjectInfo.CurrentForm. The
        /// document is created before the try block, so a factory failure is not caught here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ptPickOrder);

            try
            {

                form.Freeze(true);
                (tempUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // A false CanDelete result vetoes the delete and shows the udo field's error
                // description.
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }

            }
            catch (Exception Ex)
            {
                // Any exception also vetoes the delete.
                this.SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loading is not intercepted beforehand, so the load always proceeds.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// After a record loads, builds a document from the form and lets it adjust the form's
        /// contents.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ptPickOrder);

            try
            {
                form.Freeze(true);

                (tempUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (tempUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Leaves pick quantities read-only on a loaded record.
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception Ex)
            {
                // The load has already happened, so errors are only displayed and nothing is
                // vetoed.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(Ex.Message, Ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to the form type named in the EnableEvent attribute. Any
            // other form's events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
