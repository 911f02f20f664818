/*
 * Runs business checks for the DORBEFEN_OperationProp form when records are added, updated,
 * deleted or loaded, using an operation property document built by the factory. Each handler
 * creates a new document and fills it from the form with LoadFromForm. The document then decides
 * the outcome: before add and update its checks set whether the event goes ahead, and before
 * delete CanDelete can stop the removal. After a load, the document writes back to the form and
 * decides whether the code field stays editable. The class keeps no fields, so nothing carries
 * over between events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        #region ADD

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // A new document is made for every event, and LoadFromForm must run before the checks
            // so they judge the values now on the form.
            IOperationProperty o = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oOperationProperty) as IOperationProperty;
            (o as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of the bean's own checks decides whether the add goes ahead. If they
                // throw, a status bar message appears and the add is cancelled.
                SetBubbleEvent((o as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion ADD

        #region UPDATE

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // This follows the same pattern as add, with the update check and the update error
            // message key.
            IOperationProperty o = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oOperationProperty) as IOperationProperty;
            (o as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((o as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion UPDATE

        #region DELETE

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form here, where the other handlers use
            // businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty o = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oOperationProperty);
            try
            {
                // Freezing stops redraws while the form is read, and the finally block unfreezes
                // it even when loading or CanDelete throws.
                form.Freeze(true);
                (o as API.Core.UIUDOBean).LoadFromForm(form);
                if (!o.CanDelete())
                {
                    // Failures here are reported through SetBubbleEvent's message, the document's
                    // ErrorDescription or the exception text, not through the status bar.
                    SetBubbleEvent(false, o.ErrorDescription);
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

        #endregion DELETE

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationProperty o = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oOperationProperty) as IOperationProperty;
            (o as API.Core.UIUDOBean).LoadFromForm(form);
            (o as API.Core.UIUDOBean).LoadToForm(form);
            // LoadToForm may have edited fields, so switching to OK mode shows the loaded record
            // as unchanged; view mode is left alone.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // The code box is locked when the record cannot be deleted, and is unlocked again
                // otherwise so an earlier lock does not stay for the next record.
                if (!o.CanDelete())
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
        }

        #region OVERRIDE

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_OperationProp form type are handled, matching the
            // EnableEvent attribute.
            bool isSupported = businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
            return isSupported;
        }

        #endregion OVERRIDE
    }
}
