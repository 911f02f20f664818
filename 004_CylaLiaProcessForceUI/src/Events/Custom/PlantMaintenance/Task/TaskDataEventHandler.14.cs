/*
 * Handles form data events for DORBEFEN_Task forms by copying form data into an ITask object from
 * UdoFactoryClass and calling its hooks around each add, update, delete and load. The add, update
 * and delete Before handlers store the current form and a new ITask in TemporaryForm and
 * TemporaryUdo, freeze the form and fill the object from it. The matching After handler works on
 * those stored fields. It passes ActionSuccess to the object's After method, then unfreezes and
 * releases the form. So each After handler depends on its Before handler having run for the same
 * form. A failing Before handler cancels the action through SetBubbleEvent with the error text.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Application;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {

        public TaskDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields rather than locals so that OnFormDataAddAfter works on the same form
            // and object.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.DORBEFEN_Task);
            try
            {
                // On success the form stays frozen until OnFormDataAddAfter unfreezes it.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the form is unfrozen and released here, and the add is cancelled with
                // the exception message.
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject((object)this.TemporaryForm);
            }
        }

        /// <summary>
        /// Reports ActionSuccess to the object stored by OnFormDataAddBefore; errors are only
        /// displayed, since the add has already taken place.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject((object)this.TemporaryForm);
            }
        }

        /// <summary>
        /// Same steps as OnFormDataAddBefore, but the object prepares the form with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.DORBEFEN_Task);
            try
            {
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeUpdate(this.TemporaryForm);

            }
            catch (System.Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject((object)this.TemporaryForm);
            }
        }

        /// <summary>
        /// After the update hook, the form is refilled from the object and the checkpoint list
        /// matrix's column access is set again from the object's current data.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(this.TemporaryForm, this.TemporaryUdo);
				DataSources dataSources = this.TemporaryForm.DataSources;
				UserDataSources userDataSources = dataSources.UserDataSources;

				try
				{
					// Item throws when no "Load" user data source exists yet. The catch then
					// creates one as a short number of size 5 and stores the same value "3", so
					// both paths end with "Load" set to "3".
					UserDataSource item = userDataSources.Item("Load");
					try
					{
						item.ValueEx = "3";
					}
					finally
					{
						// Each data source item is released right after use in both branches. The
						// outer finally releases the collections.
						Memory.ReleaseComObject((object)item);
					}
				}
				catch
				{
					UserDataSource item = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					try
					{
						item.ValueEx = "3";
					}
					finally
					{
						Memory.ReleaseComObject((object)item);
					}
				}
				finally
				{
					Memory.ReleaseComObject((object)userDataSources);
					Memory.ReleaseComObject((object)dataSources);
				}
			}
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject((object)this.TemporaryForm);
            }
        }

        /// <summary>
        /// LoadFromForm is called here without the second argument that add and update pass.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.DORBEFEN_Task);
            try
            {
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm);
                // The delete is cancelled with a translated message that includes the task's Code
                // when the object does not allow deletion.
                if (!this.TemporaryUdo.CanDelete())
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", (object)this.TemporaryUdo.Code));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is always unfrozen here. It is released only
                // when the delete was cancelled. Otherwise OnFormDataDeleteAfter still needs it
                // and releases it.
                this.TemporaryForm.Freeze(false);
                if (!this.GetBubbleEvent())
                    Memory.ReleaseComObject((object)this.TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Freeze(false) is called again even though OnFormDataDeleteBefore already unfroze
                // the form.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject((object)this.TemporaryForm);
            }
        }

        /// <summary>
        /// Load has no Before counterpart, so it uses a local form and object and leaves
        /// TemporaryForm and TemporaryUdo alone.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITask TaskObject = (ITask)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.DORBEFEN_Task);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)TaskObject).LoadFromForm(form);
                ((UIUDOBean)TaskObject).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode. Any other mode is set to OK mode after the
                // load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, TaskObject);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject((object)form);
            }
        }

        /// <summary>
        /// Events from other form types are not passed on to these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Task are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
