/*
 * Handles SAP Business One data events for the form whose type is "DORBEFEN_MESInspPoint". The
 * add, delete, load and update handlers follow one pattern: freeze the form, create a new MES
 * inspection point document through the UDO factory, fill it with LoadFromForm, and run a step for
 * that phase. Before-events cancel the operation with SetBubbleEvent(false, ...) when a check
 * fails or an exception occurs. Every handler that takes the form unfreezes it and releases its
 * COM object in finally.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Log.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// The EnableEvent key is the same string that HandleEvent compares with FormTypeEx.
    /// </summary>
    [Log(AspectPriority = 100)]
    [EnableEvent("DORBEFEN_MESInspPoint")]

    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freeze stops redrawing while values move between form and document. The
                // Freeze(false) in finally undoes it on every path, including exceptions.
                form.Freeze(true);


                var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MESInspPoint) as IMESInspectionPoint;
                (doc as UIUDOBean).LoadFromForm(form, true);
                // LoadFromForm has already copied the form's values into the bean, so the
                // before-add step works on what the user entered. When it returns false, the add
                // is cancelled with the document's ErrorDescription in the translated message.
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", doc.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and is passed to the shared exception
                // handler.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form comes from businessObjectInfo as a COM object, so it is released here
                // after each call.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IMESInspectionPoint doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_UDO_MESInspPoint);
                (doc as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete refuses, the handler returns early. The outer finally still
                // unfreezes and releases the form.
                if (!((IUDOBean)doc).CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // Each intermediate COM object is held in a local so that it can be released on
                // its own.
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;

                var MICodeDS = userDataSources.Item("MICodeDS");
                var PointIdDS = userDataSources.Item("PointIdDS");
                var AspPntIdDS = userDataSources.Item("AspPntIdDS");
                // Errors while clearing the three user data sources are swallowed, so a failed
                // clear never cancels the delete.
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
                    // Objects are released in reverse order of how they were taken: the items
                    // first, then the collection, then the data sources.
                    Core.DI.Tools.Memory.ReleaseComObject(AspPntIdDS);
                    Core.DI.Tools.Memory.ReleaseComObject(PointIdDS);
                    Core.DI.Tools.Memory.ReleaseComObject(MICodeDS);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IMESInspectionPoint doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MESInspPoint);
                (doc as UIUDOBean).LoadFromForm(form, true);
                (doc as UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, a form left in update mode is switched back to OK mode, so it
                // shows as unchanged.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled, so errors are shown on the status bar and logged
                // instead.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Returns true only for the MES inspection point form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try block. The update is cancelled only when an
            // exception occurs, with the raw exception message and no translation or logging.
            var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MESInspPoint);
            try
            {
                form.Freeze(true);

                (doc as UIUDOBean).LoadFromForm(form, true);
                (doc as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
