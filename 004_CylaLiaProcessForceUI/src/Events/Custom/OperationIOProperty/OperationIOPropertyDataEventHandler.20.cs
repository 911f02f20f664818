/*
 * Handles the add, update, delete and load data events of forms whose type is
 * "DORBEFEN_OIOP_CODE". Each event creates a fresh operation in/out property document from the
 * factory and fills it from the form. The add, update and delete handlers then use that document
 * to decide, through SetBubbleEvent, whether SAP Business One continues the action. The load
 * handler writes the document back to the form and sets whether the operation code field is
 * editable. Nothing is kept between events, so no call order is needed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.SystemDb;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory; using CylaLia.ProcessForce.API.Forms.CustomForms;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Documents.ResourceAllocationResult;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API;
using System.Runtime.CompilerServices;
using CylaLia.Core.Callbacks.BarCode;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document is created with an empty first argument and filled by LoadFromForm, so
            // validation sees the values the user entered, not stored data.
            var operationInOutProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dsOperationInOutProperty) as IOperationInOutProperty;
            (operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // LoadToFormBeforeAdd returns the result that goes to SetBubbleEvent, so a false
                // result cancels the add without any message from this handler.
                this.SetBubbleEvent((operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // An exception posts a status bar error and stops the add.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Follows the same steps as the add path, with the update check and its own translated
            // error message.
            var operationInOutProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dsOperationInOutProperty) as IOperationInOutProperty;
            (operationInOutProperty as UIUDOBean).LoadFromForm(form);
            try
            {
                this.SetBubbleEvent((operationInOutProperty as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the form from Application.Forms.ActiveForm instead of
            // businessObjectInfo.CurrentForm, so the form that has focus is assumed to be the one
            // being deleted from.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty operationInOutProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dsOperationInOutProperty);
            try
            {
                // Freezing stops redraws while the form is read, and the finally block unfreezes
                // it whether the check passes, fails or throws.
                form.Freeze(true);
                (operationInOutProperty as UIUDOBean).LoadFromForm(form);
                if (!operationInOutProperty.CanDelete())
                {
                    // When CanDelete is false, the delete is cancelled and the document's
                    // ErrorDescription is passed as the message.
                    this.SetBubbleEvent(false, operationInOutProperty.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // The document is loaded from the form and then written back with LoadToForm, so the
            // form shows whatever the document derives from the loaded record.
            var operationInOutProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dsOperationInOutProperty) as IOperationInOutProperty;
            (operationInOutProperty as UIUDOBean).LoadFromForm(form);
            (operationInOutProperty as UIUDOBean).LoadToForm(form);

            // Forms in view mode are left as they are; other modes are set to OK mode so the
            // freshly loaded record does not count as changed.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                if (!operationInOutProperty.CanDelete())
                {
                    // The operation code can't be edited once the record can't be deleted, which
                    // keeps the code of a record in use from changing.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals "DORBEFEN_OIOP_CODE" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
