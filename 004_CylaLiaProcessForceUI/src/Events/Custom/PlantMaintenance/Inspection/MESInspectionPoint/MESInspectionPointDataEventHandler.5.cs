/*
 * Handles the add, delete, load and update data events of the DORBEFEN_MESInspPoint form. Each
 * handler freezes the form and asks UdoFactoryClass for an IMESInspectionPoint bean. It fills the
 * bean from the form with LoadFromForm, then runs a bean step that either checks the data or
 * writes back to the form. A failure before add, delete or update cancels the event through
 * SetBubbleEvent(false, ...), while a load failure only shows a status bar message. Every handler
 * unfreezes and releases the form in finally, so the form is released on success, on a cancel and
 * on an exception.
 */
#region

using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Registers this handler for the form type DORBEFEN_MESInspPoint; HandleEvent repeats the same
    /// form type check per event.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        #region Methods

        /// <summary>
        /// Before an add, the bean is filled from the form and LoadToFormBeforeAdd decides the
        /// outcome. A false return cancels the add, and the bean's ErrorDescription is shown inside
        /// the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    // This Freeze(true) pairs with Freeze(false) in finally, so the form is never
                    // left frozen even when the add is cancelled or throws.
                    oForm.Freeze(true);

                    // LoadFromForm has to run before LoadToFormBeforeAdd, because the check works
                    // on the values copied from the form that is being added.
                    var oBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint) as IMESInspectionPoint;
                    (oBean as UIUDOBean).LoadFromForm(oForm, true);
                    if (!(oBean as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oBean.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add and is registered with ExceptionHandler,
                    // so a failed check never lets the add go on.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add. Any exception would only be rethrown.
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
        /// Before a delete, the bean's CanDelete decides the outcome, and false cancels the delete
        /// with a translated message. When deletion is allowed, the three user data sources are
        /// cleared and the delete goes on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IMESInspectionPoint oBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                    (oBean as UIUDOBean).LoadFromForm(oForm, true);
                    if(!oBean.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        var oDataSources = oForm.DataSources;
                        var udss = oDataSources.UserDataSources;
                        // The three data sources are looked up by their IDs and set to empty
                        // strings. An exception while setting them is swallowed, so it cannot
                        // cancel a delete that CanDelete has already allowed.
                        var udsMICode = udss.Item("MICodeDS");
                        var udsPointId = udss.Item("PointIdDS");
                        var udsAspPntId = udss.Item("AspPntIdDS");
                        try
                        {
                            udsMICode.ValueEx = "";
                            udsPointId.ValueEx = "";
                            udsAspPntId.ValueEx = "";
                        }
                        catch (Exception ex) { }
                        finally
                        {
                            // The items are released before their UserDataSources collection, and
                            // that collection before DataSources, which is the reverse of the
                            // order they were obtained in.
                            Memory.ReleaseComObject(udsAspPntId);
                            Memory.ReleaseComObject(udsPointId);
                            Memory.ReleaseComObject(udsMICode);

                            Memory.ReleaseComObject(udss);
                            Memory.ReleaseComObject(oDataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a load, the bean reads the form and then writes back to it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    IMESInspectionPoint oBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                    (oBean as UIUDOBean).LoadFromForm(oForm, true);
                    (oBean as UIUDOBean).LoadToFormAfterLoad(oForm);
                    // If the form is in update mode at this point, it is reset to OK mode, so a
                    // record that was just loaded is left in OK mode.
                    if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is only shown on the status bar and registered. The load event
                    // itself is not cancelled.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// HandleEvent filters on FormTypeEx at runtime.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_MESInspPoint form type are handled; every other form
                // returns false.
                var result = businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // The bean is created outside the inner try. If the factory throws, the inner
                // catch and finally are skipped, the form is neither frozen nor released, and the
                // exception reaches the outer rethrow.
                var oBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                try
                {
                    oForm.Freeze(true);
                    (oBean as UIUDOBean).LoadFromForm(oForm, true);
                    (oBean as UIUDOBean).LoadToFormBeforeUpdate(oForm);
                }
                catch (Exception ex)
                {
                    // An update failure cancels the event with the raw exception message. It is
                    // neither translated nor registered with ExceptionHandler.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

    }
}
