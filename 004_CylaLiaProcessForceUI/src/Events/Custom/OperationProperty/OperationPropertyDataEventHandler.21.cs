/*
 * Runs validation and refresh logic for the SAP Business One form type "DORBEFEN_OperationProp"
 * through an operation-property document object. Each before-add, before-update and before-delete
 * handler creates a new document from the factory, reads the current form into it, and passes its
 * check result to SetBubbleEvent, so a false result or a caught exception cancels the action.
 * After a record loads, the document writes its data back to the form, and whether the code field
 * stays editable depends on CanDelete.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Database;
using Connection = CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The document is created empty and then filled from the form, so the form is its
                // only data source; with the as-cast, a result that is not IOperationProperty
                // becomes null.
                var loop = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                loop.LoadFromForm(form);
                try
                {
                    // SAP proceeds with the add only if LoadToFormBeforeAdd returns true; false
                    // cancels it.
                    this.SetBubbleEvent(loop.LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // A validation exception is shown on the status bar and cancels the add.
                    Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {

                // Failures from creating or reading the document skip the status-bar message and
                // reach the caller with their original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var loop = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                loop.LoadFromForm(form);
                try
                {
                    this.SetBubbleEvent(loop.LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // This mirrors the add path but uses the update message key; on failure the
                    // update is cancelled.
                    Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);

                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one takes the application's active form rather
                // than businessObjectInfo.CurrentForm.
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IOperationProperty doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty);
                try
                {

                    // Freezing stops the form from redrawing while the document reads it; the
                    // finally block unfreezes it even when loading or the check throws.
                    form.Freeze(true);
                    doc.LoadFromForm(form);
                    // When deletion is refused, the document's ErrorDescription becomes the cancel
                    // message.
                    if (!doc.CanDelete())
                        this.SetBubbleEvent(false, doc.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception during loading or the check also cancels the delete, and its
                    // message is shown instead.
                    this.SetBubbleEvent(false, ex.Message);

                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var loop = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                loop.LoadFromForm(form);
                loop.LoadToForm(form);
                // A form in view mode is left as it is; in any other mode it is set to OK mode,
                // and oprCodBox is editable only if CanDelete returns true.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!loop.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        private bool OperationPropertyUsedInOperation(String operationPropertyCode)
        {
            QueryManager loQM = new QueryManager();
            loQM.SimpleTableName = "@DORBEFEN_OPR1";
            loQM.SetSimpleResultFields("Code");
            loQM.SetSimpleWhereFields("U_PrpCode");

            // The using block disposes the recordset after RecordCount is read, on both return
            // paths.
            using (CTRecordset RecSVarCode = loQM.ExecuteSimpleParameters("", new object[] { operationPropertyCode }))
            {

                if (RecSVarCode.RecordCount >= 1)
                    return true;
                else
                    return false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler acts only when the form's FormTypeEx matches this exact string; every
            // other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }

    }
}
