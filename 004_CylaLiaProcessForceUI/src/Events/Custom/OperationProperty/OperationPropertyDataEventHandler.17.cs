/*
 * Validates operation property records in SAP Business One form data events. Before an add or
 * update, and on each record load, a fresh document is created through UdoFactoryClass and filled
 * from the form. Before an add or update, the document checks the form, and the handler passes the
 * result to SetBubbleEvent to let the action go on or cancel it. A delete is cancelled when the
 * document reports it cannot be deleted. After a load, the handler writes the data back to the
 * form and sets whether the code field can be edited. HandleEvent limits all of this to one form
 * type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The same form type string is checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler
      : ApplicationDataEvent
    {
      /// <summary>
      /// Validation failure cancels the add through SetBubbleEvent; an exception during validation
      /// is shown on the status bar and cancels it too.
      /// </summary>
      public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
      {
        Form currentForm = businessObjectInfo.CurrentForm;
        try
        {
          // If the factory gives no IOperationProperty, the method returns without calling
          // SetBubbleEvent, so this handler does not block the add.
          if (!(UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPROPERTY) is IOperationProperty operationProperty))
            return;
          // The form's values are loaded into the document first, so the check below works on what
          // the user entered.
          operationProperty.LoadFromForm(currentForm);
          try
          {
            // A false result from LoadToFormBeforeAdd cancels the add, and true lets it go on.
            this.SetBubbleEvent(operationProperty.LoadToFormBeforeAdd(currentForm));
          }
          catch (System.Exception ex)
          {
            // The message is the translated add-error text, then a colon, then the exception
            // message.
            ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object) CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), (object) ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            this.SetBubbleEvent(false);
          }
        }
        catch (System.Exception ex)
        {
          throw;
        }
      }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Update follows the same steps as add, with LoadToFormBeforeUpdate and the update
                // error key.
                if (!(UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPROPERTY) is IOperationProperty operationProperty))
                    return;
                operationProperty.LoadFromForm(currentForm);
                try
                {
                    // A false result cancels the update.
                    this.SetBubbleEvent(operationProperty.LoadToFormBeforeUpdate(currentForm));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler takes the application's active form, not
                // businessObjectInfo.CurrentForm as the other handlers do.
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                if (!(UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPROPERTY) is IOperationProperty defaultOprProperty))
                    return;
                try
                {
                    // Redraw is paused while data loads, and the finally block turns it back on
                    // even if loading or CanDelete throws.
                    currentForm.Freeze(true);
                    defaultOprProperty.LoadFromForm(currentForm);
                    // The document's ErrorDescription is passed along as the reason the delete was
                    // cancelled.
                    if (!defaultOprProperty.CanDelete())
                        this.SetBubbleEvent(false, defaultOprProperty.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    // An exception during the check also cancels the delete, with its message as
                    // the reason.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                if (!(UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPROPERTY) is IOperationProperty operationProperty))
                    return;
                operationProperty.LoadFromForm(currentForm);
                // After the record loads, the document reads the form and writes it back again.
                operationProperty.LoadToForm(currentForm);
                // Forms in view mode keep their mode and field settings unchanged.
                if (currentForm.Mode == BoFormMode.fm_VIEW_MODE)
                    return;
                // Switching to OK mode marks the loaded record as having no pending changes.
                currentForm.Mode = BoFormMode.fm_OK_MODE;
                // oprCodBox can be edited only when the record can be deleted, and is locked
                // otherwise.
                if (operationProperty.CanDelete())
                    currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                else
                    currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only an exact, case-sensitive match on FormTypeEx lets the data events above
                // run.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
