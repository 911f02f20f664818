/*
 * Validates and refreshes the item text group form in SAP Business One around its data events,
 * using a fresh IItemTextGroup document built by the factory for each event. Each "before" handler
 * freezes the active form, reads the form into the document, and sets the bubble event from the
 * document's answer. A false answer or any exception cancels the action and shows the document's
 * error text or the exception message. The "after" handlers for load and update write document
 * state back onto the form. Every handler that freezes the form unfreezes it in a finally block,
 * so early returns still thaw it.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from whichever form is active, not from
            // businessObjectInfo.FormUID.
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                frm.Freeze(true);
                // A new document object per event means no state carries over between events.
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as
                                               IItemTextGroup;
                (itemTextGroup as UIUDOBean).LoadFromForm(frm);

                // LoadToFormBeforeAdd returning false vetoes the add, and the reason is read from
                // the document's ErrorDescription.
                if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    return;
                }

                // Only this explicit true lets the add go on.
                SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception is turned into a cancelled add with its message, rather than
                // leaving the handler.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                frm.Freeze(true);
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as
                                               IItemTextGroup;
                (itemTextGroup as UIUDOBean).LoadFromForm(frm);

                // Mirrors the add path, but validates through LoadToFormBeforeUpdate.
                if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Here the form is looked up by FormUID rather than taken from the active form.
            Form frm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            // There is no catch, so an exception still propagates once the finally has unfrozen
            // the form.
            try
            {
                frm.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as
                  IItemTextGroup as UIUDOBean).LoadToForm(frm);
                try
                {
                    // Item throws when "Load" is absent. The catch then adds it as a short number
                    // of size 5 and sets it. Any failure of this line, not only a missing source,
                    // takes that path.
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory exception here is not caught
            // and the form has not been frozen yet.
            IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as
                                           IItemTextGroup;
            try
            {
                frm.Freeze(true);
                (itemTextGroup as UIUDOBean).LoadFromForm(frm);

                // SetBubbleEvent is called only when CanDelete is false, so an allowed delete is
                // left as it is.
                if (!itemTextGroup.CanDelete())
                    SetBubbleEvent(false, itemTextGroup.ErrorDescription);
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as
                                               IItemTextGroup;
                (itemTextGroup as UIUDOBean).LoadFromForm(frm);
                (itemTextGroup as UIUDOBean).LoadToForm(frm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Routes events to this handler only for the "DORBEFEN_ItemTxtGrp" form type, the same
            // one named in EnableEvent.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
