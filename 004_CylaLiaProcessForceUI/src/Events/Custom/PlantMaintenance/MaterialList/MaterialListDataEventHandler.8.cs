/*
 * Handles the add, update, delete and load data events of SAP Business One forms of type
 * DORBEFEN_MatList by moving form values into a MaterialList document object and back. Each Before
 * handler stores the current form and a new document in TemporaryForm and TemporaryUdo, freezes
 * the form and loads its values into the document. The matching After handler reuses those two
 * values, passes the action result to the document, then unfreezes and releases the form. A Before
 * call must therefore come before its After call on the same handler instance. The load handler
 * uses its own local form and document instead, and HandleEvent limits the handler to one form
 * type.
 */
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;

using System;

using PostSharp.Patterns.Diagnostics;

using CylaLia.ProcessForce.AddonServer;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Models.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        [LogAspect.WriteLog]
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field so that OnFormDataAddAfter can unfreeze and release it.
            // On success it stays frozen between the two events.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);
            try
            {
                // The freeze keeps the form from redrawing while the document reads values from it
                // and writes them back.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // A failure cancels the add with the exception message. The form is unfrozen and
                // released here instead of being left for the After handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [LogAspect.WriteLog]
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            {
                // Errors are shown and registered rather than rethrown, so the finally block still
                // unfreezes and releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This releases the form that OnFormDataAddBefore stored and froze.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }

        }
        [LogAspect.WriteLog]
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            TemporaryForm = businessObjectInfo.CurrentForm;
            // Update follows the same pattern as add. Only the document call that prepares the
            // form differs.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        [LogAspect.WriteLog]
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // After the document handles the update result, its values are written back into the
            // still-frozen form.
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .LoadToForm(TemporaryForm);

                // The data source collections are COM objects, and the outer finally releases them
                // whichever branch runs.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when the form has no user data source named Load. The catch then
                    // adds one as a short number of length 5, so the flag value "1" is set in
                    // either case.
                    try
                    {
                        var load = userDataSources.Item("Load");
                        try
                        {
                            load.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    catch (Exception)
                    {
                        var load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }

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
        [LogAspect.WriteLog]
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);
            // The cancelled flag decides who releases the form. When the delete goes ahead,
            // OnFormDataDeleteAfter releases it; when it is cancelled, this handler releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                // A document that refuses deletion cancels the event with a translated message
                // that contains its code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(
                        "DORBEFEN_MaterialList_CannotDeleteThisEntry",
                        TemporaryUdo.Code));
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes the form here in every case, so the form
                // is not left frozen until the After event.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }
        [LogAspect.WriteLog]
        public override void OnFormDataDeleteAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This releases the form stored by OnFormDataDeleteBefore, which was kept because
                // the delete was not cancelled.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        [LogAspect.WriteLog]
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // These locals shadow the shared fields, so a load event leaves any pending
            // Before/After pair untouched.
            Form TemporaryForm = businessObjectInfo.CurrentForm;

            IMaterialList TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(TemporaryForm);

                // Forms not in view mode are switched to OK mode after loading, so the just-loaded
                // record counts as unchanged.
                if (TemporaryForm.Mode != BoFormMode.fm_VIEW_MODE)
                    TemporaryForm.Mode = BoFormMode.fm_OK_MODE;

                // Code and description controls are set only for records that have a code. Any
                // failure there is ignored so that it cannot abort the load.
                if (!string.IsNullOrEmpty(TemporaryUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(TemporaryForm, "CodeTbx", "DescTbx");
                    }
                    catch { }
                }

            }
            catch (Exception ex)
            {
                // Load errors are displayed, and the finally block still unfreezes and releases
                // the local form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        [LogAspect.WriteLog]
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact match of the form type string routes the event to this handler.
            var returnValue = (businessObjectInfo.FormTypeEx == "DORBEFEN_MatList");

            return returnValue;
        }


    }
}
