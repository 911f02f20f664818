/*
 * Handles data events for forms of type DORBEFEN_SupplierSC. Before add, update and delete, it
 * builds a supplier score card document from the form through UdoFactoryClass and cancels the
 * event with a translated message when the check fails or throws. After add, update and load, it
 * refreshes the form and reruns the summary and details queries in SupplierScoreCardEventHandler.
 * Update spans two events that share the class-level tempForm and tempUdo: OnFormDataUpdateBefore
 * fills them and OnFormDataUpdateAfter reuses them, so the after handler depends on the before
 * handler having run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Logging;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
	[EnableEvent("DORBEFEN_SupplierSC")]
	partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
	{
		public SupplierScoreCardDataEventHandler()
		{
		}

		/// <summary>
		/// Cancels the add when LoadToFormBeforeAdd returns false, passing the document's
		/// ErrorDescription into the message. Any exception also cancels the add and is registered.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;

			try
			{
				tempForm.Freeze(true);

				ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
				}
			}
			catch (System.Exception ex)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// The finally block runs on every path, including a cancelled add, so the form is
				// unfrozen before its COM reference is released.
				tempForm.Freeze(false);
				Memory.ReleaseComObject(tempForm);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These are assigned to the shared fields rather than to locals so that
				// OnFormDataUpdateAfter can reload the same document onto the same form.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
				}
			}
			catch (System.Exception ex)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}

		/// <summary>
		/// The update is already done at this point, so errors from reloading or from the queries
		/// go to the status bar instead of cancelling the event. The form is unfrozen in the catch
		/// block because an exception may have left it frozen.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);

				SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
			}
			catch (System.Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}

			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				// Only a successful update puts the form back in OK mode and sets the Load user
				// data source to "4".
				if (businessObjectInfo.ActionSuccess)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
					try
					{
						form.DataSources.UserDataSources.Item("Load").Value = "4";
					}
					catch
					{
						// Item throws when the Load data source does not exist yet. In that case
						// it is added as a short number of size 5, and the value is set again.
						form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						form.DataSources.UserDataSources.Item("Load").Value = "4";
					}
				}
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;

			try
			{
				tempForm.Freeze(true);

				ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

				// When CanDelete returns false, the delete is cancelled with a fixed message that
				// carries no error details.
				if (!tempUdo.CanDelete())
				{
					this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
				}
			}
			catch (System.Exception ex)
			{
				this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				tempForm.Freeze(false);
				Memory.ReleaseComObject(tempForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			// The document is created before the try block, so an exception from the factory is
			// not caught, and the form is neither unfrozen nor released.
			ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC);

			try
			{
				tempForm.Freeze(true);

				(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
				(tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

				SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(tempForm);

				// A form in view mode stays in view mode. Any other mode is set to OK after
				// loading.
				if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
				{
					tempForm.Mode = BoFormMode.fm_OK_MODE;
				}
			}
			catch (System.Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				tempForm.Freeze(false);
				Memory.ReleaseComObject(tempForm);
			}
		}

		/// <summary>
		/// Limits this handler to forms whose FormTypeEx is exactly DORBEFEN_SupplierSC, the same
		/// name given in EnableEvent.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_SupplierSC";
		}
	}
}
