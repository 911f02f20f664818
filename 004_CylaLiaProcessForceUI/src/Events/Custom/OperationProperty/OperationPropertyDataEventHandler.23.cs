/*
 * Runs validation and form setup for the operation property form around add, update, delete and
 * load. Each handler creates a fresh operation property document from the factory and fills it
 * from the form, so no state is carried between events. The document decides whether an add,
 * update or delete goes ahead, and the handler passes that decision to the bubble flag. After a
 * load, the document writes its values back to the form, and the code field is made editable or
 * locked depending on whether the record can be deleted.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.Infrastructure.Trace;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The event id string is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {

        public OperationPropertyDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a record is added. Any error it raises is caught and turned into a cancelled
        /// add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationProperty) as IOperationProperty;

            (operationProperty as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble flag comes from the bean's pre-add check, so a false result stops the
                // add. If the check throws, a translated error is shown and the add is
                // cancelled.
                SetBubbleEvent((operationProperty as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The status bar text joins the translated add-error prefix, a colon and the
                // exception message, shown briefly as an error.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Needs no work after an add, so the base behaviour is left unchanged.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationProperty) as IOperationProperty;


            (operationProperty as UIUDOBean).LoadFromForm(form);
            try
            {
                // Same rule as the add: the bean decides whether the update goes on, and an
                // exception reports a translated error and cancels the update.
                SetBubbleEvent((operationProperty as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Reads the application's active form rather than businessObjectInfo.CurrentForm, then
        /// asks the document whether deletion is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationProperty);

            try
            {
                // Freezing stops the form redrawing while it is read, and the finally block
                // unfreezes it even when loading or CanDelete throws.
                form.Freeze(true);

                (operationProperty as UIUDOBean).LoadFromForm(form);

                // A refusal cancels the delete and shows the document's own ErrorDescription as
                // the reason.
                if (!operationProperty.CanDelete())
                    SetBubbleEvent(false, operationProperty.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, using the exception message as the
                // reason.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loads the document from the form and writes it straight back, so values the document
        /// derives appear on screen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationProperty) as IOperationProperty;

            (operationProperty as UIUDOBean).LoadFromForm(form);
            (operationProperty as UIUDOBean).LoadToForm(form);

            // View mode is left as it is. In every other mode, the form is reset to OK mode after
            // the write-back, so the loaded record starts out unchanged.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                if (!operationProperty.CanDelete())
                {
                    // A record that cannot be deleted keeps its code field read-only. A deletable
                    // one stays editable.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        private bool OperationPropertyUsedInOperation(string operationPropertyCode)
        {
            QueryManager qm = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_OPR1"
            };
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_PrpCode" });
            // The using block disposes the recordset once the row count has been read.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", new object[] { operationPropertyCode }))
            {
                // Any matching row in @DORBEFEN_OPR1 counts as in use; zero rows means unused.
                if (rs.RecordCount >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)

        {
            // Only forms of type DORBEFEN_OperationProp are handled, matching the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
