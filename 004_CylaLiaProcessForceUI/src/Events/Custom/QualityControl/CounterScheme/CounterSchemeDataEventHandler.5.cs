/*
 * Handles data events for the counter scheme form. Before an add, update or delete, it creates a
 * counter scheme document from the factory, fills it from the form and runs a check; if the check
 * fails or throws, SetBubbleEvent(false, ...) cancels the action and shows a translated message.
 * The matching After handlers reuse the document kept in temporaryUdo, and the update and delete
 * pairs also reuse the form kept in temporaryForm. So each After handler depends on its Before
 * handler having run first for the same action.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Forms.FormSystem;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CtScheme")]
	partial class CounterSchemeDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);
				// The document is kept in a field so OnFormDataAddAfter can tell this same object
				// whether the add succeeded.
				temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);

				((UIUDOBean)temporaryUdo).LoadFromForm(form);
				// A false result cancels the add, and the message carries the document's own
				// ErrorDescription.
				if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(form))
					SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
			}
			catch (Exception exception)
			{
				ExceptionHandler.RegisterError(exception.Message, true, exception);
				SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", exception.Message));
			}
			finally
			{
				// The form is unfrozen and released here whether the add passed, was cancelled or
				// threw.
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// This handler only releases the form; the document from OnFormDataAddBefore is told
		/// whether the add succeeded.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				((UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (Exception exception)
			{
				ExceptionHandler.RegisterError(exception.Message, true, exception);
				StatusBarTools.DisplayErrorMessage("UdoObjectAddError", exception.Message);
			}
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}
		/// <summary>
		/// Unlike the add handler, a passing check leaves the form frozen and held in
		/// temporaryForm, and OnFormDataUpdateAfter unfreezes and releases it. A failed check or an
		/// exception unfreezes and releases it here.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{

			try
			{
				temporaryForm = businessObjectInfo.CurrentForm;
				temporaryForm.Freeze(true);
				temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);

				((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
				if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
				{
					temporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
					Memory.ReleaseComObject(temporaryForm);
				}
			}
			catch (Exception exception)
			{
				temporaryForm.Freeze(false);
				ExceptionHandler.RegisterError(exception.Message, true, exception);
				SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", exception.Message));
				Memory.ReleaseComObject(temporaryForm);
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
				((UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);
				// Item throws when no "Load" user data source exists yet. The catch then creates
				// it as a short number of size 5, so either way "Load" ends up holding "1".
				try
				{
					var dataSources = temporaryForm.DataSources;
					var uds = dataSources.UserDataSources;
					var uDS = uds.Item("Load");
					uDS.ValueEx = "1";

				}
				catch
				{
					var dataSources = temporaryForm.DataSources;
					var uds = dataSources.UserDataSources;
					var uDS = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					uDS.ValueEx = "1";

				}
			}
			catch (Exception exception)
			{
				ExceptionHandler.RegisterError(exception.Message, true, exception);
				StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", exception.Message);
			}
			finally
			{
				// This balances the Freeze(true) left in place by OnFormDataUpdateBefore.
				temporaryForm.Freeze(false);
				Memory.ReleaseComObject(temporaryForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// These fields are created outside the try, so a failure here is not caught and the
			// action is not cancelled. The form is released in OnFormDataDeleteAfter, and in this
			// handler's finally block only when the delete is cancelled.
			temporaryForm = businessObjectInfo.CurrentForm;
			temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
			try
			{

				temporaryForm.Freeze(true);

				((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
				if (!((IUDOBean)temporaryUdo).CanDelete())
					SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
			}
			catch (Exception exception)
			{
				ExceptionHandler.RegisterError(exception.Message, true, exception);
				SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", exception.Message));
			}
			finally
			{
				temporaryForm.Freeze(false);
				if (!GetBubbleEvent())
					Memory.ReleaseComObject(temporaryForm);
			}
		}

		/// <summary>
		/// Finishes the delete begun in OnFormDataDeleteBefore, using the document and form it
		/// stored.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception exception)
			{
				ExceptionHandler.RegisterError(exception.Message, true, exception);
				StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", exception.Message);
			}
			finally
			{
				temporaryForm.Freeze(false);
				Memory.ReleaseComObject(temporaryForm);
			}
		}


		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				// This local variable hides the field of the same name, so loading a record leaves
				// alone any document that a pending Before/After pair still needs.
				ICounterScheme temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
				((UIUDOBean)temporaryUdo).LoadFromForm(form);
				((UIUDOBean)temporaryUdo).LoadToFormAfterLoad(form);
			}
			catch (Exception exception)
			{
				// Unlike the other handlers, this one does not cancel anything; it registers the
				// error and displays it.
				ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
			}
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}
		/// <summary>
		/// Only events from the form type named in the EnableEvent attribute are handled.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
		}

	}
}
