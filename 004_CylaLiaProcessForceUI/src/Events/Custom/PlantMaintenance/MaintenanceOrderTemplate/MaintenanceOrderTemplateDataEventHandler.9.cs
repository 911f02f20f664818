/*
 * Checks and adjusts maintenance order template data around the add, update, delete and load
 * events of its form. Each Before handler stores the form and a fresh template object in
 * TemporaryForm and TemporaryUdo, freezes the form and loads values from it. The matching After
 * handler reuses those objects, then unfreezes and releases the form. Add, update and delete must
 * therefore arrive as Before/After pairs. The load handler keeps its objects local, then resets
 * the checklist, combo values and helper tables.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainOrdTmp")]
	internal partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Kept in shared state so OnFormDataAddAfter can call AfterAdd on the same object and
			// release this form.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

				// A value rejected by CheckHoursPerDayValue is replaced with 8 hours before the
				// data is written back to the form.
				if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay))
					TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);

				(TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
			}
			catch (Exception e)
			{
				// On success the form stays frozen until the After handler; it is unfrozen here
				// only because a failure cancels the add.
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, e.Message);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
				MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
				MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
				(TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
			}
			catch (Exception e)
			{
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, e.Message);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);

				// Sets the "Load" user data source to "11" after an update, creating it when it is
				// missing.
				DataSource customDS = TemporaryForm.DataSources;
				UserDataSources UDSS = customDS.UserDataSources;
				try
				{
					try
					{
						// Item throws when "Load" does not exist yet, and the catch then adds it
						// as a short number of size 5.
						UserDataSource UDS = UDSS.Item("Load");
						try
						{
							UDS.ValueEx = "11";
						}
						finally
						{
							Memory.ReleaseComObject(UDS);
						}
					}
					catch
					{
						UserDataSource UDS = UDSS.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							UDS.ValueEx = "11";
						}
						finally
						{
							Memory.ReleaseComObject(UDS);
						}
					}
				}
				finally
				{
					Memory.ReleaseComObject(UDSS);
					Memory.ReleaseComObject(customDS);
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);

			try
			{
				TemporaryForm.Freeze(true);
				(TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
				// A failed CanDelete check cancels the delete and shows a translated message with
				// the template code.
				if (!TemporaryUdo.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));
					return;
				}
			}
			catch (Exception e)
			{
				SetBubbleEvent(false, e.Message);
			}
			finally
			{
				// The form is unfrozen here but not released, because OnFormDataDeleteAfter still
				// uses TemporaryForm.
				TemporaryForm.Freeze(false);
			}
		}

		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
			try
			{
				form.Freeze(true);
				(udo as API.Core.UIUDOBean).LoadFromForm(form);
				(udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
				// Empties the checklist table and matrix so no rows from a previously loaded
				// record remain.
				ResetChecklist(form);
				MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, udo);
				MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
				MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);
				// Each route and current-material table is cleared by name, with the same name
				// passed for both arguments.
				MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
				MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
				MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
				MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

				// Any mode other than view mode becomes OK mode, so the form treats the record it
				// just loaded as unchanged.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
				}

				// Runs only when a code was loaded, and any error from SetCodeControl is ignored
				// so the rest of the load still completes.
				if (!string.IsNullOrEmpty(udo.Code))
				{
					try
					{
						PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "JobScTbx");
					}
					catch
					{

					}
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from the maintenance order template form type reach the handlers above.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
		}

		/// <summary>
		/// Clears the "Checklist" data table and reloads the "CheckMtx" matrix from it, then
		/// releases every COM object it fetched, in reverse order.
		/// </summary>
		private void ResetChecklist(Form form)
		{
			var items = form.Items;
			var checkMatrixControl = items.Item("CheckMtx");
			var checkMatrix = checkMatrixControl.Specific as Matrix;
			var dataSources = form.DataSources;
			var dataTables = dataSources.DataTables;
			var dataTable = dataTables.Item("Checklist");
			var dataRows = dataTable.Rows;
			try
			{
				dataRows.Clear();
				checkMatrix.LoadFromDataSourceEx(false);
			}
			finally
			{
				Memory.ReleaseComObject(dataRows);
				Memory.ReleaseComObject(dataTable);
				Memory.ReleaseComObject(dataTables);
				Memory.ReleaseComObject(dataSources);
				Memory.ReleaseComObject(checkMatrix);
				Memory.ReleaseComObject(checkMatrixControl);
				Memory.ReleaseComObject(items);
			}
		}
	}
}
