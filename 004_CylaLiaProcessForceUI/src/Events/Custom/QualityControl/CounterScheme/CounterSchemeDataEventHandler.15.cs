/*
 * Handles the data events of the DORBEFEN_CtScheme form. Each handler builds a counter scheme
 * object from the factory, fills it from the form, and lets it check or react before and after
 * add, update, delete and load. Each Before handler stores that object in temporaryUdo, so the
 * matching After handler can call AfterAdd, AfterUpdate or AfterDelete with the action's success
 * flag. For update and delete, the form is also kept in temporaryForm and left frozen between the
 * two events, so the After handler must run to unfreeze and release it. Errors are logged, and in
 * Before handlers they also cancel the action with a translated message.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
	[EnableEvent("DORBEFEN_CtScheme")]
	internal partial class CounterSchemeDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// Cancels the add when LoadToFormBeforeAdd returns false, putting the object's
		/// ErrorDescription into the message. The form is unfrozen and released here in every case,
		/// because OnFormDataAddAfter needs only temporaryUdo.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CounterScheme) as API.Documents.QualityControl.CounterScheme.ICounterScheme;
				(temporaryUdo as UIUDOBean).LoadFromForm(form, true);

				if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
				}
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Depends on temporaryUdo being set by OnFormDataAddBefore. Errors are only shown on the
		/// status bar and do not cancel anything.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				(temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Stored in the field because, on success, the form stays frozen and is not
				// released here; OnFormDataUpdateAfter unfreezes and releases it.
				temporaryForm = businessObjectInfo.CurrentForm;
				temporaryForm.Freeze(true);
				temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CounterScheme) as API.Documents.QualityControl.CounterScheme.ICounterScheme;
				(temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
				if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
				{
					// A refused update unfreezes and releases the form right away, and so does a
					// failed one in the catch below. Only the success path leaves that to
					// OnFormDataUpdateAfter.
					temporaryForm.Freeze(false);
					this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
				}
			}
			catch (System.Exception ex)
			{
				temporaryForm.Freeze(false);
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
				// After the reload, the user data source Load is set to 1. If Item throws, the
				// inner catch releases the wrappers and rethrows. The outer catch then adds Load
				// as a short number of size 5 and sets the same value.
				try
				{
					SAPbouiCOM.DataSource dataSources = temporaryForm.DataSources;
					SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
					SAPbouiCOM.UserDataSource loadSource;
					try
					{
						loadSource = userDataSources.Item("Load");
					}
					catch
					{
						// Releases these wrappers before rethrowing, since the outer catch fetches
						// fresh ones.
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
						throw;
					}
					try
					{
						loadSource.ValueEx = "1";
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
					}
				}
				catch
				{
					SAPbouiCOM.DataSource dataSources = temporaryForm.DataSources;
					SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
					try
					{
						SAPbouiCOM.UserDataSource loadSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							loadSource.ValueEx = "1";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
						}
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
					}
				}
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
			}
			finally
			{
				// Ends the freeze begun in OnFormDataUpdateBefore, even when AfterUpdate or
				// LoadToForm throws.
				temporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Stored for OnFormDataDeleteAfter, which calls AfterDelete and releases the form when
			// the delete is not cancelled here.
			temporaryForm = businessObjectInfo.CurrentForm;
			temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CounterScheme) as API.Documents.QualityControl.CounterScheme.ICounterScheme;
			try
			{
				temporaryForm.Freeze(true);
				(temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);

				// When CanDelete is false, the delete is cancelled with a fixed translated message
				// that carries no detail.
				if (!temporaryUdo.CanDelete())
				{
					SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
				}
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
			}
			finally
			{
				// The form is released here only on a cancel, because otherwise
				// OnFormDataDeleteAfter still uses it and releases it.
				temporaryForm.Freeze(false);
				if (!GetBubbleEvent())
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
			}
			finally
			{
				// Unfreezes again, although OnFormDataDeleteBefore already did, then releases the
				// form kept from that handler.
				temporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			try
			{
				// Uses a local object and not temporaryUdo, so loading a record leaves the field
				// set by a Before handler untouched.
				API.Documents.QualityControl.CounterScheme.ICounterScheme newUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CounterScheme) as API.Documents.QualityControl.CounterScheme.ICounterScheme;
				(newUdo as UIUDOBean).LoadFromForm(form);
				(newUdo as UIUDOBean).LoadToFormAfterLoad(form);
			}
			catch (System.Exception ex)
			{
				// Unlike the other handlers, this one logs and displays the error in a single
				// ExceptionHandler call.
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Matches the form type named in the EnableEvent attribute and returns false for any
			// other form type.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
		}
	}
}
