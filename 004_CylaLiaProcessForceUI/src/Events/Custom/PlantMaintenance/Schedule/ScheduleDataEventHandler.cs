/*
 * Handles SAP Business One data events for the "DORBEFEN_PMSchedule" form by routing them through
 * a schedule document built with UdoFactoryClass. The add, update and delete Before handlers store
 * the form and document in TemporaryForm and TemporaryUdo and freeze the form. The matching After
 * handler reads those fields, then unfreezes and releases the form in its finally block, so each
 * After call depends on its Before call having run for the same form. A failure in a Before
 * handler unfreezes the form and stops the event with the exception message. On load, a separate
 * local document refreshes the form, empties the checklist and helper tables, and sets the mode
 * and control access.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    using System;

    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core;
    using CylaLia.Core.Application;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.SAP;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.DataBeanEvents;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Exceptions;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.UI.Windows;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Base;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// A class to handle form's data events.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Copies the form into the new document and lets it write values back before the add. The
        /// form stays frozen until OnFormDataAddAfter. On an exception it unfreezes and calls
        /// SetBubbleEvent(false, ...) with the message, so the add does not go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.doSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Reports the add result to the document held since OnFormDataAddBefore, then empties the
        /// material list and the four route and current-item tables.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);

            }
            finally
            {
                // Runs even when clearing throws, undoing the freeze from OnFormDataAddBefore and
                // releasing the COM reference held in TemporaryForm.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);

            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, except the document writes back through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.doSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After the update the document reloads the form, then the user data source "Load" is set
        /// to "12".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);

                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // When looking up "Load" throws, the catch adds it as a short-number source of
                    // size 5 and sets the same value, so both paths end with "12".
                    try
                    {
                        SAPbouiCOM.UserDataSource userDataSource1 = userDataSources.Item("Load");
                        try
                        {
                            userDataSource1.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource1);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource userDataSource1 = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource1.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource1);
                        }
                    }
                }
                finally
                {
                    // Releases only the collections fetched in this method. TemporaryForm is
                    // released by the outer finally.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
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

        /// <summary>
        /// Unlike add and update, LoadFromForm gets no second argument here. If CanDelete returns
        /// false, the form is unfrozen and released, and the event is stopped with the document's
        /// ErrorDescription instead of an exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.doSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, (TemporaryUdo as UIUDOBean).ErrorDescription);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Reports the delete result to the document from OnFormDataDeleteBefore, then unfreezes
        /// and releases the stored form whether or not AfterDelete throws.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Uses a local form and document instead of TemporaryForm and TemporaryUdo, so a load does
        /// not overwrite state a pending add, update or delete still needs.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ISchedule jobCard = UdoFactoryClass.CreateDocument("", ObjectTypes.doSchedule);

            try
            {
                form.Freeze(true);
                ((UIUDOBean)jobCard).LoadFromForm(form);
                ((UIUDOBean)jobCard).LoadToFormAfterLoad(form);

                // The checklist is emptied and material templates are loaded before the material
                // list data and the route and current-item tables are cleared.
                ResetChecklist(form);

                ScheduleEventHandler.LoadMaterialTemplates(form, jobCard);

                ScheduleEventHandler.ClearMaterialListData(form);

                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // Switches to OK mode, so the loaded record shows as unchanged, unless the form is
                // in view mode, which is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                // Control access is set last, after the mode change, based on the document just
                // loaded from the form.
                PMScheduleTools.SetControlsAccess(form, jobCard);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, jobCard);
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

        /// <summary>
        /// Accepts only events whose FormTypeEx equals the same form type named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        /// <summary>
        /// Clears all rows of the "Checklist" data table, then reloads the "CheckMtx" matrix from
        /// its data source so the grid shows no rows. The finally block releases every COM object
        /// fetched here, even if clearing fails. The form itself belongs to the caller and is not
        /// released.
        /// </summary>
        private void ResetChecklist(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("CheckMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Checklist");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                dataRows.Clear();
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
