/*
 * Handles the data events of forms whose type is DORBEFEN_MESInspPoint. Each handler builds an
 * inspection point document from the form and lets it check or adjust the form before add, update
 * and delete, and refresh the form after load. Each non-empty handler freezes the current form and
 * creates a fresh document through the UDO factory. It then copies the form into the document with
 * LoadFromForm and calls the matching form hook. Failures before add, delete or update cancel the
 * event through SetBubbleEvent, while load failures are only reported. Every non-empty handler
 * unfreezes and releases the form COM object in finally, so the form must not be used after the
 * handler returns.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Quality;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                var control = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MES_PlantMaintInspPoint) as IMESInspectionPoint;
                (control as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sboForm, true);
                // If LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // ErrorDescription goes into the translated error message.
                if (!(control as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(sboForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", control.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, shows its message and is registered with
                // ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                // This runs on every exit path, including the early returns above, so the form is
                // not left frozen.
                sboForm.Freeze(false);
                Memory.ReleaseComObject(sboForm);
            }
        }

        /// <summary>
        /// Nothing happens after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                IMESInspectionPoint control = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MES_PlantMaintInspPoint);
                (control as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sboForm, true);
                // Deletion is refused when CanDelete returns false, and in that case the form's
                // data sources are left untouched.
                if (!control.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                else
                {
                    // When deletion is allowed, the three user data sources are cleared before the
                    // delete goes on.
                    var _sboForm = sboForm.DataSources;
                    var _UserDataSource = _sboForm.UserDataSources;

                    var MICodeDS = _UserDataSource.Item("MICodeDS");
                    var PointIdDS = _UserDataSource.Item("PointIdDS");
                    var AspPntIdDS = _UserDataSource.Item("AspPntIdDS");

                    // The Item lookups sit outside this try, so a missing data source still
                    // cancels the delete through the outer catch. Only failures while setting
                    // values are ignored here.
                    try
                    {
                        MICodeDS.ValueEx = "";
                        PointIdDS.ValueEx = "";
                        AspPntIdDS.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        // The objects are released in the reverse order in which they were taken,
                        // ending with the DataSources collection.
                        Memory.ReleaseComObject(AspPntIdDS);
                        Memory.ReleaseComObject(PointIdDS);
                        Memory.ReleaseComObject(MICodeDS);
                        Memory.ReleaseComObject(_UserDataSource);
                        Memory.ReleaseComObject(_sboForm);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                sboForm.Freeze(false);
                Memory.ReleaseComObject(sboForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sboForm = businessObjectInfo.CurrentForm;
            try
            {
                sboForm.Freeze(true);
                IMESInspectionPoint MESInspectionPointDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MES_PlantMaintInspPoint);
                (MESInspectionPointDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sboForm, true);
                (MESInspectionPointDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(sboForm);
                // If the form is in update mode after the load hooks, it is set back to OK mode,
                // so the loaded record is not shown as changed.
                if (sboForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    sboForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                return;
            }
            catch (System.Exception ex)
            {
                // Load errors are only shown on the status bar and registered. There is no bubble
                // event here to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                sboForm.Freeze(false);
                Memory.ReleaseComObject(sboForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is exactly DORBEFEN_MESInspPoint reach this handler; any
            // other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint" ? true : false;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sboForm = businessObjectInfo.CurrentForm;
            // Unlike the other handlers, the document is created before the try block, and only
            // the freeze and load steps are inside it.
            var MESInspectionPointDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MES_PlantMaintInspPoint);
            try
            {
                sboForm.Freeze(true);
                (MESInspectionPointDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(sboForm, true);
                (MESInspectionPointDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(sboForm);
            }
            catch (Exception eEx)
            {
                // Any failure cancels the update and shows the raw exception message, without
                // translation and without registering it with ExceptionHandler.
                SetBubbleEvent(false, eEx.Message);
            }
            finally
            {
                sboForm.Freeze(false);
                Memory.ReleaseComObject(sboForm);
            }
        }
    }
}
