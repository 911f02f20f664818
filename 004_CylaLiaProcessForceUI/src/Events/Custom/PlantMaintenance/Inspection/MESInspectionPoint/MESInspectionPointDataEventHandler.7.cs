/*
 * Handles the SAP Business One data events of the MES inspection point form. Before add, delete
 * and update, and after load, each handler gets an empty inspection point document from the
 * factory, fills it from the current form, and lets it check or adjust the form. The before
 * handlers cancel the action through SetBubbleEvent when a check fails or an exception is caught.
 * Each handler freezes the form while it works, then unfreezes it and releases the form COM object
 * in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    [Log]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        #region Initialization

        public MESInspectionPointDataEventHandler() { }

        #endregion Initialization

        #region Overrides

        /// <summary>
        /// Runs before a record is added. LoadToFormBeforeAdd returns false to veto the add, and
        /// the document's ErrorDescription goes into the translated error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var mesInspectionPoint = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MESInspPoint) as IMESInspectionPoint;
                    mesInspectionPoint.LoadFromForm(form);
                    if (!mesInspectionPoint.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", $"{mesInspectionPoint.ErrorDescription}"));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add. The error is registered as well as
                    // shown, so a failure never lets the record through.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", $"{ex.Message}"));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen in finally so it is never left frozen after a failure.
                    // It is released last because nothing uses it afterwards.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from outside the inner handler are rethrown unchanged. These include
                // failures reading CurrentForm or in the finally block.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add. The body only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete. When CanDelete is false the delete is cancelled with a fixed
        /// translated message. Otherwise the delete goes ahead after three user data sources are
        /// emptied.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IMESInspectionPoint mesInspectionPoint = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MESInspPoint);
                    mesInspectionPoint.LoadFromForm(form);
                    if (!mesInspectionPoint.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        var dataSources = form.DataSources;
                        var uDataSources = dataSources.UserDataSources;
                        var miCodeUDS = uDataSources.Item("MICodeDS");
                        var pointIdUDS = uDataSources.Item("PointIdDS");
                        var aspPntIdUDS = uDataSources.Item("AspPntIdDS");
                        // A failure while clearing the data sources is swallowed, so it cannot
                        // cancel a delete that already passed CanDelete.
                        try
                        {
                            miCodeUDS.ValueEx = "";
                            pointIdUDS.ValueEx = "";
                            aspPntIdUDS.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // The COM objects are released in the reverse order they were taken,
                            // the items before the collections that hold them.
                            Memory.ReleaseComObject(aspPntIdUDS);
                            Memory.ReleaseComObject(pointIdUDS);
                            Memory.ReleaseComObject(miCodeUDS);
                            Memory.ReleaseComObject(uDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions, including one from CanDelete, cancel the delete and are
                    // registered.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", $"{ex.Message}"));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded. The document reads the form and then writes its own
        /// values back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IMESInspectionPoint mesInspectionPoint = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MESInspPoint);
                    mesInspectionPoint.LoadFromForm(form);
                    mesInspectionPoint.LoadToFormAfterLoad(form);

                    // If writing those values put the form into update mode, it is set back to OK
                    // mode. The freshly loaded record is then shown as unchanged.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // The load has already happened, so an error here is only shown on the status
                    // bar and registered, with nothing to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", $"{ex.Message}");
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Routes an event here only when the form type string equals the MES inspection point
        /// object type written as text.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == $"{ObjectTypes.DORBEFEN_MESInspPoint}";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before an update. The factory call sits outside the inner try, so a failure there
        /// is rethrown instead of cancelling the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var mesInspectionPoint = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MESInspPoint);
                try
                {
                    form.Freeze(true);
                    (mesInspectionPoint as UIUDOBean).LoadFromForm(form);
                    (mesInspectionPoint as UIUDOBean).LoadToFormBeforeUpdate(form);
                }
                catch (Exception ex)
                {
                    // A failure cancels the update using the raw exception message. Unlike add and
                    // delete, the message is not translated and the error is not registered.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion Overrides
    }
}
