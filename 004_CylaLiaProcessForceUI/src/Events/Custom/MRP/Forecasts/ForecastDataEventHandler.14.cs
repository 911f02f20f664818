/*
 * Handles the forecast form's data events. Before an add or an update, it loads the form into a
 * new forecast document and checks the code, name, dates and owner. ForecastDataManager then
 * checks each row's revision and warehouse, saves its data into the document, and the document is
 * written back to the form. The first failed check cancels the event with a translated message.
 * The Before handlers keep the form and document in TemporaryForm and TemporaryUdo, which the
 * matching After handler reuses and then unfreezes and releases, so each After depends on its
 * Before having run.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using DataSource = SAPbouiCOM.DataSource;
using CylaLia.Core.DI.Tools;

using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
	[EnableEvent("DORBEFEN_Forecast")]
	partial class ForecastDataEventHandler : ApplicationDataEvent
	{
		public ForecastDataEventHandler()
		{
		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Kept for OnFormDataAddAfter. When the add goes ahead, the form is left frozen and
			// unreleased here.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MRP_Forecast);

			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

				// Checks run in this order: code, name, start date, end date, date order, owner.
				// Each failing branch unfreezes before returning, because the finally only
				// releases.
				if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
					return;
				}

				if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
					return;
				}

				// A date counts as unset if it is MinValue, MaxValue or any time on 1899-12-30,
				// since only the date part is formatted. For example, 1899-12-30 08:00 formats as
				// "1899-12-30" and is rejected. InvariantCulture keeps the formatted text
				// independent of the user's culture.
				if(TemporaryUdo.U_StartDate==DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) == "1899-12-30")
                {
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
					return;
				}

				if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) == "1899-12-30")
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
					return;
				}

				// Equal start and end dates pass; only a start after the end is refused.
				if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
					return;
				}
				if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
					return;
				}
					// The manager is set up from the validated document before it loads the form's
					// data, and the row checks below work on what it loaded.
					ForecastDataManager FDM = new ForecastDataManager();
				FDM.Initialize(TemporaryUdo);
				FDM.UpdateRangeAndView(TemporaryUdo);

				FDM.LoadData(TemporaryForm, true, viewEditable: true);

				// A result of -1 means the check passed. Any other value is put into the message
				// and cancels the add.
				int rev = FDM.CheckRevisions();
				if (rev != -1)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", rev));
					return;
				}

				int war = FDM.CheckWarehouses();
				if (war != -1)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", war));
					return;
				}
				
				// Only after both row checks pass is the manager's data saved into the document
				// and the document written back to the form for the add.
				FDM.SaveData(TemporaryUdo);

				(TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
			}
			catch (Exception ex)
			{
				// Any exception cancels the add and shows its message, and the form is unfrozen
				// here since the finally does not unfreeze it.
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				// On success the event still bubbles and the form stays frozen and held until
				// OnFormDataAddAfter.
				if (!GetBubbleEvent())
					Memory.ReleaseComObject(TemporaryForm);
			}
		}

		/// <summary>
		/// Uses the form and document stored by OnFormDataAddBefore. Errors are shown rather than
		/// rethrown, and the form is unfrozen and released whether or not the add succeeded.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		/// <summary>
		/// Same checks and steps as the add path, but the document is written back with
		/// LoadToFormBeforeUpdate, and the state is kept for OnFormDataUpdateAfter.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MRP_Forecast);

			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

				if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
					return;
				}

				if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
					return;
				}

				if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) == "1899-12-30")
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
					return;
				}

				if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) == "1899-12-30")
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
					return;
				}

				if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
					return;
				}
				if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
					return;
				}
				ForecastDataManager FDM = new ForecastDataManager();
				FDM.Initialize(TemporaryUdo);
				FDM.UpdateRangeAndView(TemporaryUdo);

				FDM.LoadData(TemporaryForm, true, viewEditable: true);

				int rev = FDM.CheckRevisions();
				if (rev != -1)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", rev));
					return;
				}

				int war = FDM.CheckWarehouses();
				if (war != -1)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", war));
					return;
				}

				FDM.SaveData(TemporaryUdo);

				(TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
			}
			catch (Exception ex)
			{
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				if (!GetBubbleEvent())
					Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				// The code is read before LoadToForm, and the reload further down uses this value.
				string _code = TemporaryUdo.Code;
				(TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
				DataSource ds = TemporaryForm.DataSources;
				SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
				try
				{
					try
					{
						// Resets "Percentage" to 0 when it exists; any failure here is ignored.
						SAPbouiCOM.UserDataSource sourceRate = uds.Item("Percentage");
						try
						{
							sourceRate.ValueEx = "0";
						}
						finally
						{
							Memory.ReleaseComObject(sourceRate);
						}
					}
					catch
                    {
					}
					// Sets "Load" to 1. If getting or setting it throws, the catch adds a "Load"
					// short-number source of size 5 and sets that to 1 instead.
					try
					{
						SAPbouiCOM.UserDataSource sourceRate = uds.Item("Load");
						try
						{
							sourceRate.ValueEx = "1";
						}
						finally
						{
							Memory.ReleaseComObject(sourceRate);
						}
					}
					catch
					{ 
						SAPbouiCOM.UserDataSource sourceRate = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							sourceRate.ValueEx = "1";
						}
						finally
						{
							Memory.ReleaseComObject(sourceRate);
						}
					}
				}
				finally
				{
					// The data-source wrappers are released even if setting the values failed.
					Memory.ReleaseComObject(uds);
					Memory.ReleaseComObject(ds);
				}
				// A new manager, set up from the saved code, reloads the forecast data into the
				// form after the update.
				ForecastDataManager FDM = new ForecastDataManager();
				FDM.Initialize(_code);
				FDM.LoadData(TemporaryForm, viewEditable: true);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Unless the delete is refused, the form is not released here. OnFormDataDeleteAfter still uses it and releases it.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MRP_Forecast);

			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
				// A refused delete cancels the event; the finally still unfreezes, and the form is
				// released because bubbling is off.
				if (!TemporaryUdo.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
				}
				else
				{
					// Resetting "Percentage" is best effort; a failure is swallowed so the delete
					// can still go ahead.
					try
					{
						DataSource ds = TemporaryForm.DataSources;
						SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
						SAPbouiCOM.UserDataSource sourceRate = uds.Item("Percentage");
						try
						{
							sourceRate.ValueEx = "0";
						}
						finally
						{
							Memory.ReleaseComObject(sourceRate);
							Memory.ReleaseComObject(uds);
							Memory.ReleaseComObject(ds);
						}
					}
                    catch
					{
                    }
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				// Unlike add and update, this handler unfreezes on every path, so the form is not
				// frozen between delete before and after.
				TemporaryForm.Freeze(false);
				if (!GetBubbleEvent())
					Memory.ReleaseComObject(TemporaryForm);
			}
		}
		/// <summary>
		/// Uses the document loaded by OnFormDataDeleteBefore and always unfreezes and releases the
		/// stored form.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		/// <summary>
		/// Works only on local variables, not the shared fields, and releases its own form, so
		/// nothing is carried over to another handler.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			IForecast udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MRP_Forecast);

			try
			{
				form.Freeze(true);
				(udo as UIUDOBean).LoadFromForm(form);
				string _code = udo.Code;
				(udo as UIUDOBean).LoadToFormAfterLoad(form);
				ForecastDataManager FDM = new ForecastDataManager();
				FDM.Initialize(_code);
				FDM.LoadData(form, viewEditable: true);
				// Percentage is reset after the forecast data is loaded, so it starts at its
				// default on every load.
				ForecastDataManager.ResetPercentage(form);

				// View mode is left alone; any other mode becomes OK mode, so the freshly loaded
				// form counts as unchanged.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Only the DORBEFEN_Forecast form type is handled.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			bool ret = false;
			// The match is an exact, case-sensitive string comparison.
			ret = businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
			return ret;
		}
    }
}
