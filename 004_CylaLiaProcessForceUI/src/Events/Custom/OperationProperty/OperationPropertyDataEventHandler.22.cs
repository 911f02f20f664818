/*
 * Handles data events for operation property forms by building an operation property document from
 * the form and letting it decide whether a change goes ahead. Each handler creates a new document
 * through the factory, fills it from the form with LoadFromForm, and then works with it. Before
 * add and update, the document's pre-save result accepts or cancels the save. Before delete,
 * CanDelete decides. After load, the form is refilled from the document and the code field is
 * locked or unlocked.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The form type named here is the same string HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    [ExtreemelyLogged]
    [Log]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form participationsForm = businessObjectInfo.CurrentForm;
				// A new document with an empty key is made for every event, so nothing carries
				// over between events and its values come only from the form.
				IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoOperationProperty) as IOperationProperty;

				(operationProperty as UIUDOBean).LoadFromForm(participationsForm);

				try
				{
					// The result of the pre-add check decides whether the add goes ahead; an
					// exception is shown in the status bar and cancels the add.
					SetBubbleEvent((operationProperty as UIUDOBean).LoadToFormBeforeAdd(participationsForm));
				}
				catch (System.Exception ex)
				{
					ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
						Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
						BoMessageTime.bmt_Short,
						BoStatusBarMessageType.smt_Error);
					SetBubbleEvent(false);
				}
			}
			catch(System.Exception){
				throw;
			}
		}

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch(System.Exception){
				throw;
			}
		}

	    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			try
			{
				Form participationsForm = businessObjectInfo.CurrentForm;
				IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoOperationProperty) as IOperationProperty;

				(operationProperty as UIUDOBean).LoadFromForm(participationsForm);

				try
				{
					SetBubbleEvent((operationProperty as UIUDOBean).LoadToFormBeforeUpdate(participationsForm));
				}
				catch (System.Exception ex)
				{
					// As in the add handler, any exception cancels the update and shows the
					// translated update-error text followed by the exception message.
					ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
						Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
						BoMessageTime.bmt_Short,
						BoStatusBarMessageType.smt_Error);
					SetBubbleEvent(false);
				}
			}
			catch(System.Exception){
				throw;
			}
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch(System.Exception){
				throw;
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Unlike the other handlers, this takes the application's active form instead of
				// the form in businessObjectInfo.
				Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
				IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoOperationProperty);

				try
				{
					// Freezing stops the form from redrawing while it is read, and the finally
					// block unfreezes it even when loading or the check throws.
					activeForm.Freeze(true);
					(operationProperty as UIUDOBean).LoadFromForm(activeForm);

					if (!operationProperty.CanDelete())
					{
						// When CanDelete is true the bubble event is left unchanged and the delete
						// goes ahead; when it is false the delete is cancelled with the document's
						// error description.
						SetBubbleEvent(false, operationProperty.ErrorDescription);
					}
				}
				catch(System.Exception exc)
				{
					// An exception thrown while loading or checking also cancels the delete, using
					// the exception message.
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					activeForm.Freeze(false);
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form activeForm = businessObjectInfo.CurrentForm;
				IOperationProperty operationProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoOperationProperty) as IOperationProperty;

				(operationProperty as UIUDOBean).LoadFromForm(activeForm);
				(operationProperty as UIUDOBean).LoadToForm(activeForm);

				// A form in view mode is left as it is; any other form is put in OK mode because
				// its data has just been loaded.
				if (activeForm.Mode != BoFormMode.fm_VIEW_MODE)
				{
					activeForm.Mode = BoFormMode.fm_OK_MODE;
					// The code field is made read-only when CanDelete is false and editable when
					// it is true.
					if (!operationProperty.CanDelete())
					{
						activeForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
					}
					else
					{
						activeForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
					}
				}
			}
			catch(System.Exception){
				throw;
			}
		}

        private bool OperationPropertyUsedInOperation(string operationPropertyCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OPR1";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_PrpCode");

            using (var recordSet = queryManager.ExecuteSimpleParameters(string.Empty, operationPropertyCode))
            {
                if (recordSet.RecordCount >= 1)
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
            // Only forms whose FormTypeEx exactly matches this string are passed to the handlers,
            // using case-sensitive string equality.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
