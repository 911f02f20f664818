/*
 * Handles the add, update, delete and load data events of the Task form by mirroring form data
 * into a task document made by the factory. Each Before handler stores the form and a new document
 * in the shared TemporaryForm and TemporaryUdo fields, freezes the form and loads the document
 * from it. The matching After handler then runs the document's after step with the action's
 * success flag, unfreezes the form and releases it. A Before handler must therefore run before its
 * After handler, and the form stays frozen between the two. The load handler works only with
 * locals.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
	/// <summary>
	/// Registers the handler for the Task form type; HandleEvent applies the same type check to
	/// each event.
	/// </summary>
	[EnableEvent(TaskForm.FormType)]
	class TaskDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Kept in fields because OnFormDataAddAfter reuses this exact form and document.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = (ITask) UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
			try
			{
				TemporaryForm.Freeze(true);
				((UIUDOBean) TemporaryUdo).LoadFromForm(TemporaryForm, true);
				((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
			}
			catch (Exception e)
			{
				// Unfrozen and released here only on failure; on success the form stays frozen
				// until the After handler.
				TemporaryForm.Freeze(false);
				// Cancels the add and shows the exception message.
				SetBubbleEvent(false, e.Message);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean) TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (Exception err)
			{
				ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Shared with OnFormDataUpdateAfter, which reloads the form from this document.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo = (ITask) UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
			try
			{
				TemporaryForm.Freeze(true);
				((UIUDOBean) TemporaryUdo).LoadFromForm(TemporaryForm, true);
				((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
			}
			catch (Exception e)
			{
				TemporaryForm.Freeze(false);
				SetBubbleEvent(false, e.Message);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean) TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
				((UIUDOBean) TemporaryUdo).LoadToForm(TemporaryForm);
				// Runs after LoadToForm so the checkpoint matrix access matches the values just
				// written.
				TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
				var dataSources = TemporaryForm.DataSources;
				var userDataSources = dataSources.UserDataSources;
				try
				{
					// Item throws when no "Load" data source exists, so the catch creates it as a
					// short number of size 5 and sets the same value.
					var userDataSource = userDataSources.Item("Load");
					try
					{
						userDataSource.ValueEx = "3";
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
					}
				}
				catch
				{
					var userDataSource = userDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER, 5);
					try
					{
						userDataSource.ValueEx = "3";
					}
					finally
					{
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
					}
				}
				finally
				{
					// Runs whichever branch supplied the data source.
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Shared with OnFormDataDeleteAfter.
			TemporaryForm = businessObjectInfo.CurrentForm;
			TemporaryUdo =(ITask) UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
			try
			{
				TemporaryForm.Freeze(true);
				((UIUDOBean) TemporaryUdo).LoadFromForm(TemporaryForm);
				// A task that refuses deletion cancels the event with a translated message that
				// includes its Code.
				if (((IUDOBean)TemporaryUdo).CanDelete() == false)
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry",TemporaryUdo.Code));

				}
			}
			catch (Exception e)
			{
				// Any exception while loading also cancels the delete.
				SetBubbleEvent(false, e.Message);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				// The form is released only when the delete was cancelled; otherwise
				// OnFormDataDeleteAfter still needs it and releases it.
				if (!GetBubbleEvent())
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean) TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			ITask udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
			try
			{
				form.Freeze(true);
				((UIUDOBean) udo).LoadFromForm(form);
				((UIUDOBean) udo).LoadToFormAfterLoad(form);
				// View mode is kept; any other mode becomes OK mode once the document has written
				// its values back.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
				}
				TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, udo);
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// True only for forms whose FormTypeEx equals the Task form type.
			return businessObjectInfo.FormTypeEx == TaskForm.FormType;
		}
	}
}
