/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_PickOrder.
 * Each before-handler creates a fresh pick order document through UdoFactoryClass, copies the
 * form's values into it and runs a check. A failed check or an exception cancels the action
 * through SetBubbleEvent. The document is kept in the tempUdo field, so the add-after and
 * update-after handlers work on the instance their matching before-handler created, and must run
 * after it. Every handler except the empty load-before one freezes the form while it works and
 * unfreezes it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.API.Documents.PickReceipt;
    using CylaLia.ProcessForce.Main;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a new pick order from the form and runs its pre-add check. A serial or batch
        /// quantity mismatch cancels the add and also opens the selector on the first line managed
        /// that way.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block undoes this freeze on every exit, including the early return
                // and any caught exception.
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(
                    string.Empty,
                    ObjectTypes.DORBEFEN_UDO_PickOrder) as IPickOrder;
                ((UIUDOBean)(IPickOrder)this.tempUdo).LoadFromForm(form, true);
                // A false result cancels the add and shows the reason. The message comes from
                // tempUdo.
                if (!((UIUDOBean)(IPickOrder)this.tempUdo).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, ((IUDOBean)this.tempUdo).ErrorDescription);
                    return;
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                // "S" asks for the first line managed by serial numbers, and the batch catch below
                // passes "B". The selector opens on that line so the user can correct its
                // quantities.
                PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));
            }
            catch (System.Exception ex)
            {
                // The mismatch exceptions may also arrive wrapped. Only the direct InnerException
                // is inspected, one level deep, and any other error only cancels with its message.
                this.SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the document stored by OnFormDataAddBefore and passes ActionSuccess, so the
        /// document learns whether the add went through.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)(IPickOrder)this.tempUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Mirrors the add path, but it sets the bubble flag to true explicitly when the check
        /// passes.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                this.tempUdo = UdoFactoryClass.CreateDocument(
                    string.Empty,
                    ObjectTypes.DORBEFEN_UDO_PickOrder);
                ((UIUDOBean)(IPickOrder)this.tempUdo).LoadFromForm(form, true);
                if (!((UIUDOBean)(IPickOrder)this.tempUdo).LoadToFormBeforeUpdate(form))
                {
                    // Unlike the add path, this cancels without passing ErrorDescription.
                    this.SetBubbleEvent(false);
                    return;
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, this.tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(this.tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Finishes the update on the document from OnFormDataUpdateBefore, writes its state back
        /// into the form, and then sets the form's "Load" user data source to "1".
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)(IPickOrder)this.tempUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)(IPickOrder)this.tempUdo).LoadToForm(form);
                // Item throws when "Load" does not exist yet. The catch then adds it as a short
                // number of size 5, and the line after the catch sets it. When it does exist, the
                // return skips that second set, and the finally block still unfreezes the form.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                    return;
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Takes the application's active form rather than businessObjectInfo.CurrentForm. The
        /// document is created before the try block, so a failure in creating it is not caught
        /// here.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            this.tempUdo = UdoFactoryClass.CreateDocument(
                string.Empty,
                ObjectTypes.DORBEFEN_UDO_PickOrder);
            try
            {
                // LoadFromForm is called without the second argument, unlike in the add and update
                // paths.
                form.Freeze(true);
                ((UIUDOBean)(IPickOrder)this.tempUdo).LoadFromForm(form);
                // The delete check reads tempUdo, into which the form was loaded just
                // above.
                if (!((IUDOBean)this.tempUdo).CanDelete())
                {
                    this.SetBubbleEvent(false, ((IUDOBean)this.tempUdo).ErrorDescription);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Any error while loading or checking also blocks the delete, with the exception's
                // message.
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs before a load, so this handler never blocks one.
        /// </summary>
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Builds a document from the loaded form, lets it adjust the form, then locks the pick
        /// quantities. Errors are only displayed through ExceptionHandler, because this handler
        /// does not set the bubble flag.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            this.tempUdo = UdoFactoryClass.CreateDocument(
            string.Empty,
            ObjectTypes.DORBEFEN_UDO_PickOrder);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)(IPickOrder)this.tempUdo).LoadFromForm(form);
                ((UIUDOBean)(IPickOrder)this.tempUdo).LoadToFormAfterLoad(form);
                // Passing false makes the pick quantity fields read-only after every successful
                // load.
                PickOrderHelper.SetPickQtyEditable(form,false);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx is exactly "DORBEFEN_PickOrder". The == comparison is
        /// ordinal and case-sensitive, so any other casing or spelling returns false.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
