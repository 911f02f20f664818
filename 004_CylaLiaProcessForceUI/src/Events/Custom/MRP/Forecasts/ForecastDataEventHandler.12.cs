/*
 * Handles business-object data events for forecast forms: it checks and saves forecast header and
 * row data before add and update, blocks deletes the document refuses, and reloads row data after
 * update and load. Each Before handler stores the event's form and a new forecast document in
 * TemporaryForm and TemporaryUdo. The matching After handler reads those same fields, so it works
 * on whatever the last Before handler left there. A Before handler releases the form itself only
 * when it cancels the event. Otherwise the form stays frozen and held until the After handler
 * unfreezes and releases it.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    internal partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler() : base() { }


		/// <summary>
		/// Checks the header in a fixed order: code, name, start date, end date, date order, then
		/// owner. The first failure cancels the add with a translated message. Only after all of
		/// these pass does ForecastDataManager check the rows. On success the row data is saved
		/// into the document and written back to the form, and the form is left frozen for
		/// OnFormDataAddAfter.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				// A new document is created for every event, which replaces the one a previous
				// event left in the shared field.
				TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFForecast);
				// This flag decides whether the finally block releases the form. It becomes true
				// only after LoadToFormBeforeAdd returns, so any earlier return or exception
				// counts as a cancel.
				bool addAccepted = false;
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
					if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
					{
						// Each early return must unfreeze the form itself, because the finally
						// block only releases it and the After handler does not run when the event
						// is cancelled.
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
						return;
					}
					if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
						return;
					}
					// A date counts as unset when it is MinValue, MaxValue or falls on
					// 1899-12-30.
					if ((TemporaryUdo.U_StartDate == DateTime.MinValue) || (TemporaryUdo.U_StartDate == DateTime.MaxValue) || (TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30)))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
						return;
					}
					if ((TemporaryUdo.U_EndDate == DateTime.MinValue) || (TemporaryUdo.U_EndDate == DateTime.MaxValue) || (TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30)))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
						return;
					}
					// Equal dates pass, because the check is strictly greater. A start one day
					// after the end cancels the add.
					if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
						return;
					}
					if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
						return;
					}
					// The manager is set up from the checked document and loaded from the form
					// before the row checks run. Changing this order would run CheckRevisions and
					// CheckWarehouses on a manager that has not been prepared.
					CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager ForecastDataManager = new CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager(string.Empty);
					ForecastDataManager.Initialize(TemporaryUdo);
					ForecastDataManager.UpdateRangeAndView(TemporaryUdo);
					ForecastDataManager.LoadData(TemporaryForm, true, true);
					// A result of -1 means every row passed. Any other value is passed as the row
					// number into the translated message.
					int revisionFailedRow = ForecastDataManager.CheckRevisions();
					if (revisionFailedRow != -1)
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", revisionFailedRow));
						return;
					}
					int warehouseFailedRow = ForecastDataManager.CheckWarehouses();
					if (warehouseFailedRow != -1)
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", warehouseFailedRow));
						return;
					}
					// If SaveData or LoadToFormBeforeAdd throws, the catch cancels the add and
					// addAccepted stays false, so the form is released here.
					ForecastDataManager.SaveData(TemporaryUdo);
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
					addAccepted = true;
				}
				catch (Exception ex)
				{
					// Any exception from the checks cancels the add and shows the exception's
					// message rather than a translated one.
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, ex.Message);
				}
				finally
				{
					if (!addAccepted)
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				// Rethrowing keeps the original stack. Errors raised while reading the form or
				// creating the document, before the inner try, reach the caller without cancelling
				// the event here.
				throw;
			}
		}

		/// <summary>
		/// Passes the add's ActionSuccess to AfterAdd. Errors are registered and displayed, not
		/// rethrown. The finally block always ends the freeze and release that OnFormDataAddBefore
		/// left open.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess); 
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Runs the same header and row checks as OnFormDataAddBefore but finishes with
		/// LoadToFormBeforeUpdate. The two copies are separate, so a rule changed in one does not
		/// change the other.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFForecast);
				bool updateAccepted = false;
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
					if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
						return;
					}
					if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
						return;
					}
					if ((TemporaryUdo.U_StartDate == DateTime.MinValue) || (TemporaryUdo.U_StartDate == DateTime.MaxValue) || (TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30)))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
						return;
					}
					if ((TemporaryUdo.U_EndDate == DateTime.MinValue) || (TemporaryUdo.U_EndDate == DateTime.MaxValue) || (TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30)))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
						return;
					}
					if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
						return;
					}
					if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
						return;
					}

					// Same setup order as in the add path: initialize from the document, update
					// the range and view, then load from the form.
					CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager ForecastDataManager = new CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager(string.Empty);
					ForecastDataManager.Initialize(TemporaryUdo);
					ForecastDataManager.UpdateRangeAndView(TemporaryUdo);
					ForecastDataManager.LoadData(TemporaryForm, true, true);
					int revisionFailedRow = ForecastDataManager.CheckRevisions();
					if (revisionFailedRow != -1)
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", revisionFailedRow));
						return;
					}
					int warehouseFailedRow = ForecastDataManager.CheckWarehouses();
					if (warehouseFailedRow != -1)
					{
						TemporaryForm.Freeze(false);
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", warehouseFailedRow));
						return;
					}
					ForecastDataManager.SaveData(TemporaryUdo);
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
					updateAccepted = true;
				}
				catch (Exception ex)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, ex.Message);
				}
				finally
				{
					if (!updateAccepted)
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}


		/// <summary>
		/// Finishes the update and then refreshes the form. The Percentage data source is set to 0
		/// and the Load data source to 1, with Load created if it is missing. The rows are then
		/// reloaded for the document's code.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
					// The code is read after AfterUpdate but before LoadToForm, and this value is
					// the one the row reload later uses.
					string OldCode = TemporaryUdo.Code;
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
					DataSource dataSource = TemporaryForm.DataSources;
					UserDataSources userDataSources = dataSource.UserDataSources;
					// A missing Percentage data source makes Item throw, and the empty catch skips
					// the reset.
					try
					{
						UserDataSource userDataSource = userDataSources.Item("Percentage");
						try
						{
							userDataSource.ValueEx = "0";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
						}
					}
					catch
					{ }
					try
					{
						// Item throws when Load does not exist. The catch then adds it as a short
						// number of length 5 and sets it to 1, so Load ends as 1 either way.
						try
						{
							UserDataSource userDataSource = userDataSources.Item("Load");
							try
							{
								userDataSource.ValueEx = "1";
							}
							finally
							{
								CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
							}
						}
						catch
						{
							UserDataSource userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
							try
							{
								userDataSource.ValueEx = "1";
							}
							finally
							{
								CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
							}
						}
					}
					finally
					{
						// These are released whether or not setting Load succeeded.
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
					}
					CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager ForecastDataManager = new CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager(string.Empty);
					ForecastDataManager.Initialize(OldCode);
					// The first flag is false here, while both Before handlers pass true.
					ForecastDataManager.LoadData(TemporaryForm, false, true);
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Cancels the delete when CanDelete returns false. Otherwise it allows the delete and
		/// tries to reset Percentage to 0. A failure in that reset is swallowed and does not cancel
		/// the delete.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFForecast);
				bool deleteAllowed = false;
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

					//Check if can delete
					if (!TemporaryUdo.CanDelete())
					{
						SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
					}
					else
					{
						// This is set before the Percentage reset, so a failure there still lets
						// the delete go ahead and leaves the form held for OnFormDataDeleteAfter.
						deleteAllowed = true;
						try
						{
							DataSource dataSource = TemporaryForm.DataSources;
							UserDataSources userDataSources = dataSource.UserDataSources;
							UserDataSource userDataSource = userDataSources.Item("Percentage");
							try
							{
								userDataSource.ValueEx = "0";
							}
							finally
							{
								CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
								CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
								CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
							}
						}
						catch
						{ } 
					}
				}
				catch (Exception ex)
				{
					// An exception from LoadFromForm or CanDelete cancels the delete.
					// deleteAllowed is still false then, so the finally block releases the form.
					SetBubbleEvent(false, ex.Message);
				}
				finally
				{
					// The form is unfrozen here; it is released here when the delete is
					// cancelled, otherwise in OnFormDataDeleteAfter.
					TemporaryForm.Freeze(false);
					if (!deleteAllowed)
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		/// <summary>
		/// Passes the delete's ActionSuccess to AfterDelete and displays any error without
		/// rethrowing. It then unfreezes and releases the form held since OnFormDataDeleteBefore.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess); 
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		/// <summary>
		/// Uses a local form and document instead of the shared fields, so it does not depend on or
		/// change a pending Before/After pair. It reads the code from the form, writes the document
		/// back, reloads the rows for that code and resets the percentage. A form in any mode other
		/// than view is then set to OK mode.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
				CylaLia.ProcessForce.API.Documents.MRP.Forecast.IForecast Forecast;
				Forecast = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFForecast);				try
				{ 
					form.Freeze(true);
					(Forecast as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

					// The code is captured before LoadToFormAfterLoad writes to the form, and the
					// row reload uses this value.
					string ForecastNo = Forecast.Code;

					(Forecast as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
					CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager ForecastDataManager = new CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager(string.Empty);
					ForecastDataManager.Initialize(ForecastNo);
					ForecastDataManager.LoadData(form, false, true);
					CylaLia.ProcessForce.Tools.MRP.Forecast.ForecastDataManager.ResetPercentage(form);
					if (form.Mode != BoFormMode.fm_VIEW_MODE)
					{
						form.Mode = BoFormMode.fm_OK_MODE;
					}
				}
				catch (Exception ex)
				{
					// Errors are displayed instead of rethrown, and the finally block still
					// unfreezes and releases the form.
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
				}

			}
			catch (Exception)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Only events from forms of type DORBEFEN_Forecast reach these handlers.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast" ? true : false;
			}
			catch (Exception)
			{
				throw;
			} 
		}
	}
}
