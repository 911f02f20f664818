/*
 * Runs the operation properties form's data events through a document object that mirrors the
 * form, and uses it to decide whether add, update and delete may go ahead. Each handler builds a
 * fresh document through the factory and fills it with LoadFromForm. It then calls a check or
 * write-back method whose boolean result, or an exception, is passed to SetBubbleEvent, where
 * false stops the operation. HandleEvent limits all of this to one form type. After a load, the
 * form mode is reset and the code field's editability follows CanDelete.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// HandleEvent compares the form type against this same string.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    [LogError, LogDebug, LogWarning]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var operationProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Operation_Properties) as IOperationProperty;



            operationProperty.LoadFromForm(form);

            try
            {
                // LoadToFormBeforeAdd's boolean decides the add: true lets it continue, false
                // stops it.
                SetBubbleEvent(operationProperty.LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // On an exception the add is cancelled and the user sees the status bar error.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var operationProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Operation_Properties) as IOperationProperty;
            operationProperty.LoadFromForm(form);
            try
            {
                // Same flow as the add: the document's verdict on the update controls whether the
                // update continues.
                SetBubbleEvent(operationProperty.LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler takes the active form rather than businessObjectInfo.CurrentForm, as
            // the other handlers do.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Operation_Properties);
            try
            {
                // The unfreeze sits in finally, so the form is frozen only during the load and
                // check, even when one of them throws.
                form.Freeze(true);
                document.LoadFromForm(form);
                // When deletion is refused, the document's ErrorDescription becomes the message.
                // Otherwise the bubble event is left untouched and the delete proceeds.
                if(!document.CanDelete())
                    SetBubbleEvent(false,document.ErrorDescription);
                
            }
            catch (Exception e)
            {
                // An exception also stops the delete, with the exception text as the message
                // instead of a status bar error.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Operation_Properties) as IOperationProperty;
            document.LoadFromForm(form);
            // The record just loaded is read into the document and then written back to the same
            // form.
            document.LoadToForm(form);        
            // A form in view mode keeps its mode. In any other mode it is set to OK mode, so the
            // freshly loaded record counts as unchanged.
            if(form.Mode!= SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode= SAPbouiCOM.BoFormMode.fm_OK_MODE;
                // If the record cannot be deleted, its oprCodBox field is made non-editable.
                // Otherwise the field stays editable.
                if (!document.CanDelete())
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }

            }
         
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            var formType = businessObjectInfo.FormTypeEx;
            // The comparison is exact and case-sensitive, so only forms of this type reach the
            // handlers above.
            return formType == "DORBEFEN_OperationProp";
        }
    }
}
