/*
 * Handles data events for the DORBEFEN_MESInspPoint form. HandleEvent limits handling to that form
 * type. Each handler freezes the form, builds an IMESInspectionPoint from the factory and fills it
 * from the form with LoadFromForm. It then runs the step for that event: before add, before
 * delete, after load or before update. The "before" handlers cancel the action with
 * SetBubbleEvent(false, ...) when a check or step fails. Every handler's finally unfreezes the
 * form and releases its COM reference.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler()
        { }
        /// <summary>
        /// Runs before the record is added. The add goes ahead only if LoadToFormBeforeAdd
        /// succeeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraw while values are read and written. The finally
                // unfreezes the form on every exit path.
                form.Freeze(true);

                IMESInspectionPoint mesInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint) as IMESInspectionPoint;
                (mesInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add. The message comes from the object's
                // ErrorDescription, not from an exception.
                if (!(mesInspectionPoint as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", mesInspectionPoint.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and is passed to
                // ExceptionHandler.RegisterError.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        /// <summary>
        /// Runs before the record is deleted. CanDelete is checked first, and only then are the
        /// helper user data sources cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IMESInspectionPoint mesInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (mesInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                if (!mesInspectionPoint.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted")); 
                    // This return still goes through the outer finally, so the form is unfrozen
                    // and released even when the delete is refused.
                    return;
                }
                // Fetches the user data sources MICodeDS, PointIdDS and AspPntIdDS so their values
                // can be cleared before the record is removed.
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                SAPbouiCOM.UserDataSource micodeDS = uds.Item("MICodeDS");
                SAPbouiCOM.UserDataSource pointidDS = uds.Item("PointIdDS");
                SAPbouiCOM.UserDataSource aspPntIdDS = uds.Item("AspPntIdDS"); 
                // Errors while clearing the values are swallowed, so the delete is not cancelled
                // because of them.
                try
                {
                    micodeDS.ValueEx = "";
                    pointidDS.ValueEx = "";
                    aspPntIdDS.ValueEx = ""; 
                }
                catch
                { }
                finally
                {
                    // Releases the COM objects in reverse order of how they were obtained.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(aspPntIdDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pointidDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(micodeDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// Runs after a record is loaded into the form. The values loaded from the form are written
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IMESInspectionPoint mesInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (mesInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                (mesInspectionPoint as UIUDOBean).LoadToFormAfterLoad(form);

                // Writing values onto the form may switch it to update mode. Setting it back to OK
                // mode keeps a freshly loaded record from looking edited.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // This is an after-event, so nothing can be cancelled. Failures are shown on the
                // status bar and registered instead.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for this form type, so other forms' data events are left to other
            // handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            // The document is created before the try. A failure at this point is not caught by
            // this handler's catch.
            var mesInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
            try
            {
                form.Freeze(true);

                (mesInspectionPoint as UIUDOBean).LoadFromForm(form, true);
                (mesInspectionPoint as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                // A failure cancels the update using the raw exception text. Unlike the other
                // handlers, it does not call RegisterError.
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }
    }
}
