/*
 * Connects the PM schedule form's data events to a schedule document object, built through
 * UdoFactoryClass for each event. Each add, update and delete Before handler stores the current
 * form and a new document in TemporaryForm and TemporaryUdo, then freezes the form. The matching
 * After handler reads those same members, reports the outcome to the document, thaws the form and
 * releases it, so each After step depends on its Before step having run first. The load handler
 * keeps its own locals: it rebuilds the form from the loaded record, empties the working tables,
 * sets the form mode and applies control access.
 */
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// The string here is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler()
        {

        }

        /// <summary>
        /// Reads the form into a fresh document, then lets the document write values back into the
        /// form before the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                // On success the form stays frozen after this method returns; OnFormDataAddAfter
                // thaws it in its finally block.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // Any failure while loading or preparing thaws the form at once and passes false
                // with the message to SetBubbleEvent, so the add is stopped.
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Passes the add's success flag to the document kept from OnFormDataAddBefore, then
        /// empties the material list and four working data tables.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                // These clears run whether or not ActionSuccess was true, as long as AfterAdd did
                // not throw.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");


            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                // Runs on every path, ending the freeze begun in OnFormDataAddBefore and releasing
                // the shared form reference.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }




        }

        /// <summary>
        /// Same sequence as the add path, except that the document prepares the form with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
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
        /// After AfterUpdate, LoadToForm writes the document back into the form, then the "Load"
        /// user data source is set to 12.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {


                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);          
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                //set binding value to refresh Material list
                SAPbouiCOM.DataSource dataSources = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    // The lookup is used as an existence test: if Item("Load") throws, the catch
                    // creates the source as a short number of size 5 and sets the same value. Any
                    // exception in this inner block, including one from setting ValueEx, also
                    // leads to the Add call.
                    try
                    {
                        SAPbouiCOM.UserDataSource loadSource = userDataSources.Item("Load");
                        try
                        {
                            loadSource.ValueEx = "12";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadSource.ValueEx = "12";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                }
                finally
                {
                    // The collection wrappers are released whether or not setting the value
                    // succeeded, before the outer finally releases the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Loads the form into the document without the second argument used by the add and update
        /// paths, then asks the document whether deletion is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // A failed CanDelete cancels the event, so no After step runs; the form is
                // thawed and released here.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    // The refusal message comes from the document's ErrorDescription, not from an
                    // exception.
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Reports the delete result to the document stored by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                // Returning here still runs the finally block, so the form is thawed and released
                // on success as well.
                return;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Uses a local form and document rather than the shared members, so this handler does not
        /// depend on any Before step.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            ISchedule schedule;
            form = businessObjectInfo.CurrentForm;

            schedule =( ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)schedule).LoadFromForm(form);
                ((UIUDOBean)schedule).LoadToFormAfterLoad(form);
                // The checklist is emptied and the material templates are loaded before the
                // working tables are cleared.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, schedule);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // Any mode other than view mode becomes OK mode; a form opened in view mode stays
                // in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // Access rules are applied last, after the mode is final, and both calls receive
                // the document built from the loaded form.
                PMScheduleTools.SetControlsAccess(form, schedule);

                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, 0);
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

        /// <summary>
        /// The comparison is an exact, case-sensitive match on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_PMSchedule form type reach the handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule");
        }

        /// <summary>
        /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from it, so the
        /// matrix shows no rows.
        /// </summary>
        void ResetChecklist(SAPbouiCOM.Form form)
        {
            // These lookups sit outside the try, so if one of them throws, the objects already
            // fetched are not released here.
            SAPbouiCOM.Items cItems = form.Items;
            SAPbouiCOM.Item cItem = cItems.Item("CheckMtx");
            SAPbouiCOM.Matrix cMtx = (SAPbouiCOM.Matrix)cItem.Specific;
            SAPbouiCOM.DataSource cDataSources = form.DataSources;
            SAPbouiCOM.DataTables cDataTables = cDataSources.DataTables;
            SAPbouiCOM.DataTable cDtChecklist = cDataTables.Item("Checklist");
            SAPbouiCOM.DataRows cRows = cDtChecklist.Rows;

            try
            {
               
                cRows.Clear();
                cMtx.LoadFromDataSourceEx(false);
            }
            finally
            {
               
                // Releases the objects in reverse order of acquisition, from the rows collection
                // back to the items collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDtChecklist);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cMtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cItems);
            }
        }
    }
}
