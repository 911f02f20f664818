/*
 * Runs form data events for the DORBEFEN_OlProdTepl form by loading the form's contents into a new
 * orderless production template document, which then validates or writes values back to the form.
 * Before an add or an update, a failed check cancels the event with the document's error text.
 * After an update, the handler reuses the bomUDO field set before the update, so it relies on the
 * update-before event having run first. After a load, a separate local document refreshes the
 * form. The form stays frozen during each step and is unfrozen in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
	[EnableEvent("DORBEFEN_OlProdTepl")]
	internal partial class OrderlessProductionTemplateDataEventHandler:ApplicationDataEvent
	{
		#region Methods

		#region OnAddBefore

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// A new document is created for each event and kept in the shared field so later
			// handlers can reach it.
			bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;

			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				(bomUDO as UIUDOBean).LoadFromForm(form, true);

				// A false result cancels the add and shows the document's ErrorDescription.
				if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, bomUDO.ErrorDescription);
				}
			}
			catch (System.Exception exc)
			{
				SetBubbleEvent(false, exc.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		#endregion OnAddBefore

		#region OnUpdateBefore

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;

			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				(bomUDO as UIUDOBean).LoadFromForm(form, true);

				if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    string error = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, error);
                    // Unlike the add path, an update failure is also registered with the exception
                    // handler.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error, true);
                }
			}
			catch (System.Exception exc)
			{
				SetBubbleEvent(false, exc.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		#endregion OnUpdateBefore

		#region OnLoadAfter

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				// This local variable hides the field, so loading does not replace the document
				// kept for OnFormDataUpdateAfter.
				IOrderlessProductionTemplate bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
				// Nothing catches errors here, so they propagate once the form is unfrozen.
				bomUDO.Clean();

				(bomUDO as UIUDOBean).LoadFromForm(form);
				(bomUDO as UIUDOBean).LoadToFormAfterLoad(form);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		#endregion OnLoadAfter

		#region OnUpdateAfter

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Errors from AfterUpdate are shown but do not stop the form refresh below.
			try
			{
				(bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
			}
			catch (System.Exception exc)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
			}
			var form = businessObjectInfo.CurrentForm;
			form.Freeze(true);
			try
			{
				// Check for action status
				if (businessObjectInfo.ActionSuccess)
				{
					(bomUDO as UIUDOBean).LoadToForm(form);
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
					try
					{
						// Item throws when Load does not exist yet; the catch then adds it as a
						// short number of size 5 and sets it.
						form.DataSources.UserDataSources.Item("Load").Value = "1";
					}
					catch
					{
						form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
						form.DataSources.UserDataSources.Item("Load").Value = "1";
					}
				}
			}
			finally
			{
				form.Freeze(false);
			}
		}

		#endregion OnUpdateAfter

		#region HandleEvent

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			bool result;
			// Only events from the DORBEFEN_OlProdTepl form type reach this handler.
			result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");

			return result;
		}

		#endregion HandleEvent

		#endregion Methods
	}
}
