/*
 * Handles the data events of forms of type DORBEFEN_CtScheme. Before an add, update or delete, it
 * builds a counter scheme document from the factory and loads it from the form so the document can
 * validate. If the document refuses or throws, the event is cancelled with a translated message.
 * The After handlers pass the action's success flag to the same document, which is kept in the
 * temporaryUdo field, so each Before call must come before its After call. For update and delete,
 * the form is also kept in temporaryForm between the two calls and is released in the After
 * handler.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ImportExport.DataTransfer;
using CylaLia.Core.Support;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CtScheme")]
	class CounterSchemeDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// Freezing stops repaints while the document reads the form. The finally block unfreezes
		/// and releases the form even when validation fails or throws.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);

				// The document is stored in the field so that OnFormDataAddAfter can call AfterAdd
				// on this same instance.
				temporaryUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme.ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
				(temporaryUdo as UIUDOBean).LoadFromForm(form, true);
				// A false result cancels the add and shows the document's ErrorDescription inside
				// the translated UdoObjectAddError message.
				if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		/// <summary>
		/// Depends on temporaryUdo having been set by OnFormDataAddBefore. Errors here are logged
		/// and shown on the status bar, not used to cancel anything.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				(temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		/// <summary>
		/// Unlike add, a successful check leaves the form frozen and held in temporaryForm until
		/// OnFormDataUpdateAfter unfreezes and releases it. The form is unfrozen and released here
		/// only on a refusal or an exception.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				temporaryForm = businessObjectInfo.CurrentForm;
				temporaryForm.Freeze(true);

				temporaryUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme.ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
				(temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

				if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
				{
					temporaryForm.Freeze(false);
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
				}
			}
			catch (Exception ex)
			{
				temporaryForm.Freeze(false);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}
		/// <summary>
		/// Tells the document whether the update succeeded, reloads its values into the form, and
		/// sets the Load user data source to 1. The finally block then ends the freeze begun in
		/// OnFormDataUpdateBefore.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
				// If the form has no user data source named Load, Item throws. The inner catch
				// releases the collections and rethrows, and the outer catch then creates Load as
				// a short number of length 5 and sets it to 1.
				try
				{
					var dataSources = temporaryForm.DataSources;
					var userDataSources = dataSources.UserDataSources;
					SAPbouiCOM.UserDataSource dataSource;
					try
					{
						dataSource = userDataSources.Item("Load");
					}
					catch
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
						throw;
					}
					try
					{
						dataSource.ValueEx = "1";
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
					}
				}
				catch
				{
					var dataSources = temporaryForm.DataSources;
					var userDataSources = dataSources.UserDataSources;
					try
					{
						var dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							dataSource.ValueEx = "1";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
						}
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
			}
			finally
			{
				temporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}
		/// <summary>
		/// The delete is cancelled when CanDelete returns false or when loading from the form
		/// throws.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The field is set before the try block, so the catch and finally can use the current
			// form. It is released in OnFormDataDeleteAfter, or here when the delete is cancelled.
			temporaryForm = businessObjectInfo.CurrentForm;
			temporaryUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme.ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
			try
			{
				temporaryForm.Freeze(true);
				(temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
				// The document is loaded here without the extra true argument used by add and
				// update.
				if (!((IUDOBean)temporaryUdo).CanDelete())
				{
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
			}
			finally
			{
				temporaryForm.Freeze(false);
				if (!GetBubbleEvent())
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}
		/// <summary>
		/// Passes the delete result to the document kept by OnFormDataDeleteBefore, then unfreezes
		/// and releases the kept form.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
			}
			finally
			{
				temporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		/// <summary>
		/// Uses a local document instead of the fields, so a load leaves any pending add, update or
		/// delete pair untouched.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme.ICounterScheme tmpUdo = (CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme.ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
				(tmpUdo as UIUDOBean).LoadFromForm(form);
				(tmpUdo as UIUDOBean).LoadToFormAfterLoad(form);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}
		/// <summary>
		/// Only events whose FormTypeEx exactly equals DORBEFEN_CtScheme, the same string as the
		/// attribute, are handled.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
		}
	}
}
