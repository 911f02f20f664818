/*
 * Hooks the add, delete, load and update data events of the inspection point form. Each handler
 * freezes the form, reads it into a new inspection point bean and runs one step on that bean. Add
 * and update run the bean's before-save logic, delete asks the bean whether deleting is allowed
 * and then clears three user data sources, and load runs the bean's after-load logic. Failures in
 * add, delete and update cancel the event through SetBubbleEvent, while load failures only show a
 * status bar error. Every handler unfreezes and releases the form in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Data.Controller;
using System;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.UI.Conditions;
using CylaLia.Core;
using SAPbouiCOM;
using Picture = CylaLia.Core.UI.Picture;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var currentObject = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint) as IMESInspectionPoint;
                (currentObject as UIUDOBean).LoadFromForm(form, true);

                // If LoadToFormBeforeAdd returns false, the add is cancelled and the bean's
                // ErrorDescription is placed into the translated add-error message.
                if (!(currentObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                    currentObject.ErrorDescription));

                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add; its message is shown through the translated
                // add-error text and then registered with the exception handler.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);

            }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint currentObject = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (currentObject as UIUDOBean).LoadFromForm(form, true);
                // When the bean reports that the record cannot be deleted, the delete is
                // cancelled; the early return still runs the outer finally, so the form is
                // unfrozen and released.
                if (!currentObject.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // The user data sources MICodeDS, PointIdDS and AspPntIdDS are cleared before the
                // delete goes ahead; an error while fetching them falls to the outer catch and
                // cancels the delete.
                var datasources = form.DataSources;
                var userdatasources = datasources.UserDataSources;
                var MICodeDS = userdatasources.Item("MICodeDS");
                var pointIdDS = userdatasources.Item("PointIdDS");
                var aspPntIdDS = userdatasources.Item("AspPntIdDS");
                try
                {

                    // Any error while clearing these values is swallowed, so it does not stop the
                    // delete; the COM objects are still released in finally, innermost first.
                    MICodeDS.ValueEx = "";
                    pointIdDS.ValueEx = "";
                    aspPntIdDS.ValueEx = "";
                }
                catch { }
                finally
                {

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(aspPntIdDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pointIdDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MICodeDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint currentObject = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (currentObject as UIUDOBean).LoadFromForm(form, true);
                (currentObject as UIUDOBean).LoadToFormAfterLoad(form);

                // If the form is in update mode after the load, it is set back to OK mode, so a
                // freshly loaded record is shown as unchanged.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load failure is only reported in the status bar, and the load event itself is
                // not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits handling to the inspection point form type, the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // currentObject is typed as object, so each use casts it to UIUDOBean.
            object currentObject = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
            try
            {
                form.Freeze(true);
                (currentObject as UIUDOBean).LoadFromForm(form, true);
                (currentObject as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                // Only an exception cancels the update, because the result of
                // LoadToFormBeforeUpdate is not checked; unlike add and delete, the raw message is
                // shown without translation and is not registered with the exception handler.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
