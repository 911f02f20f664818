/*
 * Runs the add, update, delete and load events of forms whose type is "DORBEFEN_Reason". Each
 * before-event builds a Reason object from the form through the factory and asks it to validate.
 * If validation fails or anything throws, SetBubbleEvent(false, ...) cancels the action and shows
 * a translated message. An update spans two events that share the tempUdo and tempForm fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. After an add and before an allowed
 * delete, the four user data sources are emptied. After a load, the object writes its values back
 * and the form is set to OK mode.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.Core.UI.Attributes;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {


        public ReasonDataEventHandler()
           : base()
        {

        }

        /// <summary>
        /// If LoadToFormBeforeAdd returns false, the add is cancelled and the object's
        /// ErrorDescription is shown. The freeze here is undone in finally, and the form is
        /// released on every path: success, cancel or exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                udo.LoadFromForm(form, true);

                if (!udo.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));

            }
            catch (Exception ex)
            {

                // An exception also cancels the add, so a failure while building or checking the
                // object never lets the add go ahead. It is also passed to ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing comes before the release because the release gives up this handler's
                // reference to the form.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Sets the four user data sources to empty strings once an add has gone through. All four
        /// lookups happen before the try. If one of them throws, the method leaves before the form
        /// is frozen, and nothing is released.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            SAPbouiCOM.DataSource DBDataSource = null;
            SAPbouiCOM.UserDataSources UserDataSources = null;
            SAPbouiCOM.UserDataSource DsRnGrCod = null;
            SAPbouiCOM.UserDataSource DsRnGrNam = null;
            SAPbouiCOM.UserDataSource DsRnGrRmk = null;
            SAPbouiCOM.UserDataSource DsRnUse = null;

            form = businessObjectInfo.CurrentForm;
            DBDataSource = form.DataSources;
            UserDataSources = DBDataSource.UserDataSources;

            DsRnGrCod = UserDataSources.Item("RnGrCodDs");
            DsRnGrNam = UserDataSources.Item("RnGrNamDs");
            DsRnGrRmk = UserDataSources.Item("RnGrRmkDs");
            DsRnUse = UserDataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);
                
                DsRnGrCod.ValueEx = "";
                DsRnGrNam.ValueEx = "";
                DsRnGrRmk.ValueEx = "";
                DsRnUse.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Released in reverse order of acquisition: each data source first, then the
                // collection, then the DataSources object, and the form they came from last.
                Memory.ReleaseComObject(DsRnUse);
                Memory.ReleaseComObject(DsRnGrRmk);
                Memory.ReleaseComObject(DsRnGrNam);
                Memory.ReleaseComObject(DsRnGrCod);
                Memory.ReleaseComObject(UserDataSources);
                Memory.ReleaseComObject(DBDataSource);
                Memory.ReleaseComObject(form);
            }
            
        }

        /// <summary>
        /// These fields carry the object and form from OnFormDataUpdateBefore to
        /// OnFormDataUpdateAfter. The form is not released in the before handler, unless the update
        /// is cancelled, because the after handler still uses it.
        /// </summary>
        IReason tempUdo;
        SAPbouiCOM.Form tempForm;

        /// <summary>
        /// On success, tempForm stays referenced so that OnFormDataUpdateAfter can use it. On a
        /// failed check or an exception, it is released and set to null in this handler, so no
        /// reference outlives a cancelled update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;


                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                tempUdo.LoadFromForm(tempForm, true);

                // A false result means the object rejected the update; its ErrorDescription goes
                // into the translated error message.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {

                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // tempForm can still be null here if the exception was thrown while reading
                // CurrentForm.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Uses the object and form stored by OnFormDataUpdateBefore and writes the object's values
        /// back into the form. The finally block releases tempForm and clears it in every case, so
        /// each update starts without a form reference.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                // This after-event does not call SetBubbleEvent. The error is only shown on the
                // status bar and registered.
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// If CanDelete returns false, the delete is cancelled with a translated message. Otherwise
        /// the four user data sources are emptied and the delete goes ahead. The inner finally
        /// releases the data source objects, and the outer finally unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            SAPbouiCOM.DataSource DBDataSource = null;
            SAPbouiCOM.UserDataSources UserDataSources = null;
            SAPbouiCOM.UserDataSource DsRnGrCod = null;
            SAPbouiCOM.UserDataSource DsRnGrNam = null;
            SAPbouiCOM.UserDataSource DsRnGrRmk = null;
            SAPbouiCOM.UserDataSource DsRnUse = null;

            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                udo.LoadFromForm(form, true);

                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }
                else
                {
                    // The data sources are fetched only when the delete is allowed. On the cancel
                    // path they stay null and are never released.
                    DBDataSource = form.DataSources;
                    UserDataSources = DBDataSource.UserDataSources;

                    DsRnGrCod = UserDataSources.Item("RnGrCodDs");
                    DsRnGrNam = UserDataSources.Item("RnGrNamDs");
                    DsRnGrRmk = UserDataSources.Item("RnGrRmkDs");
                    DsRnUse = UserDataSources.Item("RnUseDs");

                    try
                    {
                        DsRnGrCod.ValueEx = "";
                        DsRnGrNam.ValueEx = "";
                        DsRnGrRmk.ValueEx = "";
                        DsRnUse.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(DsRnUse);
                        Memory.ReleaseComObject(DsRnGrRmk);
                        Memory.ReleaseComObject(DsRnGrNam);
                        Memory.ReleaseComObject(DsRnGrCod);
                        Memory.ReleaseComObject(UserDataSources);
                        Memory.ReleaseComObject(DBDataSource);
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
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the object from the freshly loaded form and lets LoadToFormAfterLoad write its
        /// values back. Errors are only shown on the status bar, because a load cannot be cancelled
        /// from this after-event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                udo.LoadFromForm(form, true);
                udo.LoadToFormAfterLoad(form);
               
                // Writing to the form can move it out of OK mode. Any mode other than view mode is
                // therefore reset to OK: a form left in update mode becomes OK mode, while a
                // read-only form stays in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_Reason" reach the handlers, which is the same type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive string match on FormTypeEx.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Reason");
        }
    }
}
