/*
 * Runs validation and form syncing for operation property forms in the business-object data
 * events. Before add or update, each handler gets a new operations document from the factory and
 * fills it from the form. The document's result from LoadToFormBeforeAdd or LoadToFormBeforeUpdate
 * then decides through SetBubbleEvent whether the event continues. Before delete, the document is
 * loaded from the active form and the delete is cancelled when CanDelete fails. After load, the
 * data makes a round trip through the document and the code field's editability follows CanDelete.
 * HandleEvent restricts every handler to one form type, and no state is kept between calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Extension;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The same string is compared in HandleEvent, so the two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The cast and LoadFromForm run before the try, so an exception there does not produce
            // the status-bar message below.
            IOperationProperty im = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Operations) as IOperationProperty;
            var bean = im as CylaLia.ProcessForce.API.Core.UIUDOBean;
            bean.LoadFromForm(form);
            try
            {
                // The returned bool becomes the bubble flag, and false cancels the add.
                SetBubbleEvent(bean.LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // On exception the add is cancelled and a status-bar error is shown.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationProperty im = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Operations) as IOperationProperty;
            var bean = im as CylaLia.ProcessForce.API.Core.UIUDOBean;
            bean.LoadFromForm(form);
            try
            {
                // As with add, false from the document stops the update from reaching the
                // database.
                SetBubbleEvent(bean.LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                // The status-bar text is the translated update error followed by the exception
                // message, and the update is cancelled.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one takes the application's active form and not
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // The factory result is assigned to the interface without a cast, while the other
            // handlers cast with as.
            IOperationProperty im = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Operations);
            try
            {
                // The form is frozen while it is read, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                form.Freeze(true);
                var bean = im as CylaLia.ProcessForce.API.Core.UIUDOBean;
                bean.LoadFromForm(form);
                if (!im.CanDelete())
                {
                    // The document's ErrorDescription is passed as the message for the cancelled
                    // delete.
                    SetBubbleEvent(false, im.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the delete, using the exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            IOperationProperty im = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Operations) as IOperationProperty;
            var bean = im as CylaLia.ProcessForce.API.Core.UIUDOBean;
            bean.LoadFromForm(Form);
            // The document is filled from the form and then written back, so any values it derives
            // appear on the loaded record.
            bean.LoadToForm(Form);
            // Forms in view mode keep their mode and field settings.
            if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                // The mode is set to OK after the write-back.
                Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!im.CanDelete())
                {
                    // When the record cannot be deleted, oprCodBox is made non-editable for the
                    // mode mask passed, and otherwise it is made editable.
                    Form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    Form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }
        }

        [Log(AttributeExclude = true)]
        [ExtremeExceptionLogging]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact, case-sensitive match with the registered form type lets the handlers
            // above run.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
