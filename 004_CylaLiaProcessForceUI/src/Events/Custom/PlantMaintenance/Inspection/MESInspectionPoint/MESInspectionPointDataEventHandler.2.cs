/*
 * Handles data events for the form type "DORBEFEN_MESInspPoint". Each non-empty handler freezes
 * the current form, creates a fresh inspection point document from the factory, and fills it from
 * the form. It then runs one step: a before-add or before-update hook, a delete check, or an
 * after-load hook. In every case the form is unfrozen and its COM object released in finally.
 * Failures before add, delete or update cancel the event with a message, while load failures are
 * only shown on the status bar.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Settings;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// The same string is compared in HandleEvent, which decides whether this handler runs for a
    /// given event.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Taken before the try so that the finally block can always unfreeze and release it.
            SAPbouiCOM.Form formToLock = businessObjectInfo.CurrentForm;
            try
            {
                // Redraw is suspended while the document reads from and writes back to the form.
                formToLock.Freeze(true);
                   var MESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint) as IMESInspectionPoint;
                   (MESInspectionPoint as UIUDOBean).LoadFromForm(formToLock, true);
                    // A false result cancels the add, and the document's ErrorDescription is
                    // placed into the translated error message.
                    if (!(MESInspectionPoint as UIUDOBean).LoadToFormBeforeAdd(formToLock))
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", MESInspectionPoint.ErrorDescription));
            }
            catch (Exception exc)
            {
                // Any exception also cancels the add, and it is registered with the shared
                // exception handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                formToLock.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formToLock);
            }
        }
        /// <summary>
        /// Nothing is done once the add has completed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form formToLock = businessObjectInfo.CurrentForm;
            try
            {
                formToLock.Freeze(true);
                IMESInspectionPoint mESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (mESInspectionPoint as UIUDOBean).LoadFromForm(formToLock, true);
                // Deletion is blocked with a translated message when the document refuses it.
                // Otherwise the three user data sources are cleared before the delete proceeds.
                if (!mESInspectionPoint.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    var dataSources = formToLock.DataSources;
                    var masterDataDataSource = dataSources.UserDataSources;
                    var MICode = masterDataDataSource.Item("MICodeDS");
                    var PointId = masterDataDataSource.Item("PointIdDS");
                    var AspPntId = masterDataDataSource.Item("AspPntIdDS");
                    // Errors while clearing are swallowed, so the delete goes ahead even if a data
                    // source could not be reset.
                    try
                    {
                        MICode.ValueEx = "";
                        PointId.ValueEx = "";
                        AspPntId.ValueEx = "";

                    }
                    catch { }
                    finally
                    {
                        // COM objects are released in reverse order of acquisition, with each item
                        // released before the collection that supplied it.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(AspPntId);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(PointId);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MICode);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(masterDataDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception exc)
            {
                // Reached for exceptions from loading, the CanDelete check or the data source
                // lookups, and it cancels the delete.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                formToLock.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formToLock);

            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formToLock = businessObjectInfo.CurrentForm;
            try
            {
                formToLock.Freeze(true);
                IMESInspectionPoint mESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                (mESInspectionPoint as UIUDOBean).LoadFromForm(formToLock, true);
                (mESInspectionPoint as UIUDOBean).LoadToFormAfterLoad(formToLock);
                // Values written while loading can leave the form in update mode. Resetting it to
                // OK mode shows the freshly loaded record as unchanged.
                if (formToLock.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    formToLock.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                // Load failures are reported and registered but cannot cancel anything, because
                // the load has already happened.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                formToLock.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formToLock);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts handling to the single form type also named in the attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formToLock = businessObjectInfo.CurrentForm;
            // Created outside the try, so an exception from the factory propagates uncaught before
            // the form is frozen.
            var MESInspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
            try
            {
                formToLock.Freeze(true);
                (MESInspectionPoint as UIUDOBean).LoadFromForm(formToLock, true);
                (MESInspectionPoint as UIUDOBean).LoadToFormBeforeUpdate(formToLock);

            }
            catch (Exception exc)
            {
                // Unlike add and delete, the raw exception message is passed unchanged, and the
                // error is not registered.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                formToLock.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formToLock);
            }
        }
    }
}
