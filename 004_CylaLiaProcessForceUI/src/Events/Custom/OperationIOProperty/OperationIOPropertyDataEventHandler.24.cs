/*
 * Validates and refreshes in/out operation property records on forms whose type matches this
 * handler's filter. Each data event creates a fresh document from the factory and copies the
 * form's current values into it with LoadFromForm. It then asks that document to check the record
 * or write back to the form. The before-add, before-update and before-delete handlers turn the
 * document's answer into the bubble-event flag, so a false result cancels the operation. The
 * after-load handler instead resets the form mode and decides whether the code box can be edited.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Logs;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The same form type string is tested in HandleEvent, so both places must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // A new document is built per event and filled from the form, so the checks see
                // the values currently on screen.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptmInOutOperationProperties) as IOperationInOutProperty;
                (document as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bool returned by the before-add load becomes the bubble flag, and false
                    // cancels the add.
                    SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // A failure here is reported in the status bar and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptmInOutOperationProperties) as IOperationInOutProperty;
                (document as UIUDOBean).LoadFromForm(form);
                try
                {
                    // This mirrors the add path, using the update-specific load, whose bool result
                    // decides whether the update proceeds.
                    SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with adding, a failure is shown and cancels the update.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and update, the form here is the application's active form rather
                // than the one in businessObjectInfo.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptmInOutOperationProperties);
                try
                {
                    // Freezing stops repainting while the document reads the form, and the finally
                    // block unfreezes it even when loading or CanDelete throws.
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, the delete is cancelled and the document's
                    // ErrorDescription is shown. A thrown exception also cancels it, showing the
                    // exception's message instead.
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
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
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // The document is filled from the freshly loaded form and then writes its own
                // values back through LoadToForm.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptmInOutOperationProperties) as IOperationInOutProperty;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);

                // View mode is left as it is. Any other mode is set to OK, and oprCodBox is made
                // non-editable when the record cannot be deleted, otherwise editable.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!document.CanDelete())
                    {
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx equals this string are handled, and any other form
                // type returns false.
                bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
