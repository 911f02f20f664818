/*
 * Handles SAP Business One form data events (add, update, delete and load) for the form type
 * "DORBEFEN_InspRead", mirroring each form action onto an inspection reading document built by
 * UdoFactoryClass. Each Before handler stores the current form and a new document in the inherited
 * TemporaryForm and TemporaryUdo fields, freezes the form and fills the document from the form's
 * data. The matching After handler passes the action's success flag to that same document, then
 * unfreezes and releases the form. Because of this shared state, the Before and After handlers for
 * an action must run as a pair on this instance. When a Before step throws or refuses the action,
 * SetBubbleEvent(false, message) cancels it.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base() { }

        /// <summary>
        /// On success this returns with the form still frozen and held in TemporaryForm, and
        /// OnFormDataAddAfter unfreezes and releases it. On an exception the form is unfrozen and
        /// released here, and the add is cancelled with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectionReading) as IInspectionReading; try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                return;
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }


        /// <summary>
        /// The add has already happened at this point, so errors are registered and displayed
        /// rather than cancelling anything. The finally block ends the freeze begun in
        /// OnFormDataAddBefore, whether or not AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but prepares the form with
        /// LoadToFormBeforeUpdate. The form stays frozen for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectionReading) as IInspectionReading; try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                return;
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document is written back into the form, and the user data source
        /// "Load" is set to "3". Each COM object taken from the form is released in a finally
        /// block, so it is freed even when a step fails.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no user data source named "Load"; the
                        // catch below handles that case by adding the source.
                        var item = userDataSources.Item("Load");
                        try
                        {
                            item.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        }
                    }
                    catch
                    {
                        // Adds "Load" as a short number of size 5, then assigns the same value "3"
                        // as the branch above.
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Releases the collection before its parent, in the reverse order of
                    // acquisition.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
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

        /// <summary>
        /// The cancelled flag decides who releases the form. If CanDelete refuses or an exception
        /// occurs, the form is released here. Otherwise it stays in TemporaryForm for
        /// OnFormDataDeleteAfter. The form is unfrozen in both cases.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectionReading) as IInspectionReading; try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A false result cancels the delete with the document's ErrorDescription as the
                // message.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    cancelled = true;
                    return;
                }
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                cancelled = true;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete result to the document built in OnFormDataDeleteBefore and releases
        /// the form that method kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler
                        .RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Load has no Before counterpart, so this handler uses local variables rather than the
        /// shared fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectionReading) as IInspectionReading; try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading
                    .UISetFormControls(form, udo);
                // A form in view mode keeps that mode; any other mode becomes OK mode after
                // loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) 
                    form.Mode = BoFormMode.fm_OK_MODE; 
                return;
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Claims only events whose FormTypeEx matches the same form type named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) =>
            businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
    }
}
