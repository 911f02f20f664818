/*
 * Guards and refreshes production order detail records during form data events. Each handler asks
 * the factory for a new production order detail object, fills it from a form, and lets that object
 * decide the outcome through SetBubbleEvent. Before add and update, the object's
 * LoadToFormBeforeAdd or LoadToFormBeforeUpdate result becomes the bubble flag. Before delete,
 * CanDelete decides, and its ErrorDescription is passed along. After load, the object writes its
 * values back and sets the visibility of "lblDel". Nothing is kept between calls, since every
 * handler builds its own object.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ProductionOrderDetail;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ProductionOrderDetails
{
    /// <summary>
    /// The attribute binds this handler to "DORBEFEN_PRD1", so the overrides below run for that
    /// object's data events.
    /// </summary>
    [EnableEvent("DORBEFEN_PRD1")]
    public class ProductionOrderDetailsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// PostSharp logging is switched off for this empty constructor only.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ProductionOrderDetailsDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The object is filled from the form before any check, so the checks work on the
                // values currently on screen.
                IProductionOrderDetail productionOrderDetail = FactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProductionOrderDetail) as API.Documents.ProductionOrderDetail.IProductionOrderDetail;
                (productionOrderDetail as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The result of LoadToFormBeforeAdd decides whether the add goes ahead; if it
                    // throws, a status bar error is shown and the add is cancelled.
                    SetBubbleEvent((productionOrderDetail as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The message reads "<translated add error>: <exception message>". The
                    // translation is looked up with the form's TypeEx, and the message is shown
                    // briefly as an error.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError", form.TypeEx), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace. Failures in the factory call or in
                // LoadFromForm reach here and propagate without SetBubbleEvent being called.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IProductionOrderDetail productionOrderDetail = FactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProductionOrderDetail) as API.Documents.ProductionOrderDetail.IProductionOrderDetail;
                (productionOrderDetail as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // This follows the add path, with the update check deciding the flag and a
                    // failure cancelling the update.
                    SetBubbleEvent((productionOrderDetail as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError", form.TypeEx), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No extra work is done after an update, and the call is passed to the base handler.
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is used here rather than businessObjectInfo.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IProductionOrderDetail productionOrderDetail = FactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProductionOrderDetail) as API.Documents.ProductionOrderDetail.IProductionOrderDetail;
                try
                {
                    (productionOrderDetail as API.Core.UIUDOBean).LoadFromForm(form);
                    // SetBubbleEvent is called only when deletion is refused. When CanDelete
                    // returns true, the event is left untouched.
                    if (!productionOrderDetail.CanDelete())
                        SetBubbleEvent(false, productionOrderDetail.ErrorDescription);                        

                }
                catch (Exception ex)
                {
                    // Any failure while loading or checking cancels the delete and shows the
                    // exception text.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // The finally block runs on both success and failure, so the active form is
                    // always left unfrozen after the check.
                    ConnectionHolder.Application.Forms.ActiveForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IProductionOrderDetail productionOrderDetail = FactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProductionOrderDetail) as API.Documents.ProductionOrderDetail.IProductionOrderDetail;
                (productionOrderDetail as API.Core.UIUDOBean).LoadFromForm(form);
                (productionOrderDetail as API.Core.UIUDOBean).LoadToForm(form);
                // "lblDel" is shown when the record cannot be deleted and hidden otherwise. The
                // return skips the hiding line.
                if (!productionOrderDetail.CanDelete())
                {
                    form.Items.Item("lblDel").Visible = true;
                    return;
                }
                form.Items.Item("lblDel").Visible = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
