/*
 * Handles the data events of the form type "DORBEFEN_MESInspPoint" for the MES inspection point
 * document. Each handler freezes the form, creates a new document object through the factory and
 * fills it from the form with LoadFromForm. It then runs the step for that stage: a check before
 * add, before update or before delete, or a refresh after load. The finally block always unfreezes
 * the form and releases its COM object. A failure in a before-event cancels the action through
 * SetBubbleEvent, while a failure after load is only reported.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// If LoadToFormBeforeAdd returns false, the add is cancelled with the document's
        /// ErrorDescription. The return inside try still runs the finally block, so the form is
        /// unfrozen and released on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The double cast goes through object because the interface and UIUDOBean are
                // converted with as; if the object is not a UIUDOBean, the method call throws a
                // NullReferenceException, which the catch turns into a cancelled add.
                var @base = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint) as IMESInspectionPoint;
                ((object)@base as UIUDOBean).LoadFromForm(form, true);
                if (!((object)@base as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)@base).ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        

        /// <summary>
        /// Nothing needs to run after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint @base = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                ((object)@base as UIUDOBean).LoadFromForm(form, true);
                // A false result from CanDelete stops the delete with a fixed translated message
                // and adds no detail from the document.
                if (!((IUDOBean)@base).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // These three user data sources are cleared only after the delete check passes.
                DataSources dataSources = form.DataSources;
                UserDataSources dataSourceTools = dataSources.UserDataSources;

                UserDataSource MICodeDS = dataSourceTools.Item("MICodeDS");
                UserDataSource PointIdDS = dataSourceTools.Item("PointIdDS");
                UserDataSource AspPntIdDS = dataSourceTools.Item("AspPntIdDS");

                // Errors while setting the values are swallowed, so they never cancel the delete.
                // The finally block releases each COM object in reverse order of retrieval.
                try
                {
                    MICodeDS.ValueEx = "";
                    PointIdDS.ValueEx = "";
                    AspPntIdDS.ValueEx = "";
                }
                catch
                {
                    
                }
                finally
                {
                    Memory.ReleaseComObject(AspPntIdDS);
                    Memory.ReleaseComObject(PointIdDS);
                    Memory.ReleaseComObject(MICodeDS);
                    Memory.ReleaseComObject(dataSourceTools);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint @base = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                ((object)@base as UIUDOBean).LoadFromForm(form, true);
                ((object)@base as UIUDOBean).LoadToFormAfterLoad(form);
                // If the form is in update mode after the load steps, it is set back to OK mode,
                // so the freshly loaded record is not shown as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // After the load there is nothing left to cancel, so the error is shown on the
                // status bar and registered instead of being passed to SetBubbleEvent.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits all handlers in this class to events from this one form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The document is created before the try block, so an exception from the factory is
            // not caught here.
            object @base = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
            try
            {
                form.Freeze(true);
                (@base as UIUDOBean).LoadFromForm(form, true);
                (@base as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                // The update is cancelled with the raw exception message, and the error is not
                // registered with ExceptionHandler.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
