/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_MESInspPoint" by checking and
 * syncing an MES inspection point document around add, delete, load and update. Each handler
 * freezes the form and gets a new UDO bean from UdoFactoryClass. It fills the bean with
 * LoadFromForm, then calls the bean method for that stage. In finally it unfreezes the form and
 * releases it. Before-events cancel the operation through SetBubbleEvent when the bean rejects it
 * or throws, while load errors go to the status bar. Handlers keep no state between events.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, putting the bean's
        /// ErrorDescription into the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IMESInspectionPoint oUdoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPointUdo) as IMESInspectionPoint;
                (oUdoBean as UIUDOBean).LoadFromForm(oForm);
                if (!(oUdoBean as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oUdoBean.ErrorDescription));
                }
            }
            catch (Exception Ex)
            {
                // An exception also cancels the add, and it is registered with ExceptionHandler as
                // well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                // Unfreezing in finally keeps the form responsive even when the bean throws; the
                // COM reference to the form is released only after that.
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Cancels the delete when the bean's CanDelete returns false; otherwise it blanks three
        /// user data sources and lets the delete go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IMESInspectionPoint oUdoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPointUdo);
                (oUdoBean as UIUDOBean).LoadFromForm(oForm);
                if (!oUdoBean.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var ds = oForm.DataSources;
                    var ufs = ds.UserDataSources;
                    var micodeField = ufs.Item("MICodeDS");
                    var inspPntIdField = ufs.Item("PointIdDS");
                    var aspPntIdField = ufs.Item("AspPntIdDS");
                    // Errors while blanking the data sources are swallowed, so they never cancel a
                    // delete that CanDelete allowed.
                    try
                    {
                        micodeField.ValueEx = "";
                        inspPntIdField.ValueEx = "";
                        aspPntIdField.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        // The COM objects are released in reverse order of how they were got, from
                        // each field up to the DataSources collection.
                        Memory.ReleaseComObject(aspPntIdField);
                        Memory.ReleaseComObject(inspPntIdField);
                        Memory.ReleaseComObject(micodeField);
                        Memory.ReleaseComObject(ufs);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad writes the bean's values back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IMESInspectionPoint oUdoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPointUdo);
                (oUdoBean as UIUDOBean).LoadFromForm(oForm);
                (oUdoBean as UIUDOBean).LoadToFormAfterLoad(oForm);
                // Writing values can put the form into update mode, so it is set back to OK mode
                // and the record just loaded is not shown as edited.
                if(oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception Ex)
            {
                // The load has already happened, so nothing is cancelled here; the error is only
                // shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Only forms of this exact type reach the handlers above; the type string is the same one
        /// as in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            // The bean is created before the try, so an exception from the factory is not caught
            // by this handler's catch.
            object oUdoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPointUdo);
            try
            {
                oForm.Freeze(true);
                (oUdoBean as UIUDOBean).LoadFromForm(oForm);
                (oUdoBean as UIUDOBean).LoadToFormBeforeUpdate(oForm);
            }
            catch (Exception Ex)
            {
                // Any exception cancels the update with the raw exception message, which is not
                // translated or registered as it is in the add and delete handlers.
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }
    }
}
