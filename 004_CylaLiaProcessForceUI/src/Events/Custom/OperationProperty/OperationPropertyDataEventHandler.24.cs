/*
 * Validates and writes back operation property records on forms of type DORBEFEN_OperationProp
 * when they are added, updated, deleted or loaded. Every handler creates a fresh
 * IOperationProperty through UdoFactoryClass and fills it from the form. The add and update checks
 * decide through SetBubbleEvent whether the step proceeds. Delete asks CanDelete, and load writes
 * the document back and sets whether the code field is editable. A private helper reports whether
 * a property code appears in the @DORBEFEN_OPR1 table.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        #region Constructor
        public OperationPropertyDataEventHandler()
        {
        }
        #endregion
        #region FormProcessings

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document is filled from the form outside the try, so only errors from the
            // pre-add pass reach the status bar.
            IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty) as IOperationProperty;

            (operationPropertyDocument as UIUDOBean).LoadFromForm(form);

            try
            {
                // The result of the pre-add pass decides whether the add goes ahead; when it
                // throws, the error is shown on the status bar and the add is cancelled.
                this.SetBubbleEvent((operationPropertyDocument as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // Shows the translated add error followed by the exception text as a short error
                // message.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        /// <summary>
        /// Same steps as the add check, using LoadToFormBeforeUpdate and the update error text
        /// instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty) as IOperationProperty;

            (operationPropertyDocument as UIUDOBean).LoadFromForm(form);

            try
            {
                this.SetBubbleEvent((operationPropertyDocument as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from the event info.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty);
            try
            {
                // Freezing stops the form repainting while the document is read; the finally block
                // always releases it.
                form.Freeze(true);

                
                (operationPropertyDocument as UIUDOBean).LoadFromForm(form);
                // A refusal from CanDelete cancels the delete and passes on the document's
                // ErrorDescription.
                if (!operationPropertyDocument.CanDelete())
                {
                    SetBubbleEvent(false, operationPropertyDocument.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // An exception from loading or checking also cancels the delete, using its
                // message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reading the form into the document and writing it back lets LoadToForm set its
            // values on the newly loaded record.
            Form form = businessObjectInfo.CurrentForm;
            IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty) as IOperationProperty;
            (operationPropertyDocument as UIUDOBean).LoadFromForm(form);
            (operationPropertyDocument as UIUDOBean).LoadToForm(form);

            // Outside view mode the form is reset to OK mode after the write-back.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;


                // oprCodBox is editable in OK mode only when CanDelete is true, so a record that
                // cannot be deleted keeps its code locked.
                if (!operationPropertyDocument.CanDelete())
                {
                    (form.Items.Item("oprCodBox")).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    (form.Items.Item("oprCodBox")).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        private bool OperationPropertyUsedInOperation(string operationPropertyCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OPR1";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_PrpCode");
            // The property code supplies the value for the U_PrpCode condition. The using block
            // disposes the recordset before either return.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", operationPropertyCode))
            {
                if (rs.RecordCount >= 1) return true;
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Accepts only events from the DORBEFEN_OperationProp form type, the same one named in
        /// EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
