/*
 * Handles the add, update, delete and load data events of the DORBEFEN_Reason form. Each handler
 * creates a Reason document through the factory, fills it from the form, and lets the document
 * validate the data or put values back on the form. If validation fails or an exception occurs,
 * the event is cancelled with a translated message. An update spans two events:
 * OnFormDataUpdateBefore stores the form and document in fields, and OnFormDataUpdateAfter writes
 * that document back and releases the form, so it depends on the Before handler having run. After
 * an add, and before an allowed delete, four user data sources on the form are emptied.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using System;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    /// <summary>
    /// The form type named here is the same string that HandleEvent compares against, so both must
    /// change together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Reason")]
    class ReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ReasonDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form reference is taken once and released in the finally block, whatever the
            // outcome.
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while it is read and validated, and the finally block
                // unfreezes it even if validation throws.
                currentForm.Freeze(true);
                // A fresh Reason document is created for every add and filled from the form's
                // current values, so no state carries over between adds.
                IReason udoObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ReasonType);
                (udoObject as UIUDOBean).LoadFromForm(currentForm, true);
                #region Code

                // A false result means the document rejected the data. SetBubbleEvent(false) then
                // stops the add and shows the document's ErrorDescription inside the translated
                // add-error text.
                if (!(udoObject as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (udoObject as IUDOBean).ErrorDescription));
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and the error is then registered with the
                // exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                // The form is released only after it is unfrozen, because Freeze still needs the
                // live reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The data source collection and the four user data sources are fetched up front so
            // that all of them can be released in the finally block.
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource ds = currentForm.DataSources;
            SAPbouiCOM.UserDataSources us = ds.UserDataSources;
            SAPbouiCOM.UserDataSource dsRnGrCod = us.Item("RnGrCodDs");
            SAPbouiCOM.UserDataSource dsRnGrNam = us.Item("RnGrNamDs");
            SAPbouiCOM.UserDataSource dsRnGrRmk = us.Item("RnGrRmkDs");
            SAPbouiCOM.UserDataSource dsRnUse = us.Item("RnUseDs");
            try
            {
                currentForm.Freeze(true);

                #region Code
                // Once a record has been added, these four user data sources are emptied, so the
                // form does not keep their values for the next entry.
                dsRnGrCod.ValueEx = "";
                dsRnGrNam.ValueEx = "";
                dsRnGrRmk.ValueEx = "";
                dsRnUse.ValueEx = "";
                #endregion
            }
            finally
            {
                currentForm.Freeze(false);
                // Objects are released in reverse order of acquisition: the individual sources,
                // then their collections, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnUse);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnGrRmk);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnGrNam);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnGrCod);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // tempForm and tempUdo are kept in fields so OnFormDataUpdateAfter can write the
                // validated object back to the same form. tempForm is released after that (or when
                // the update is cancelled); tempUdo is kept until the next update replaces it.
                tempForm = businessObjectInfo.CurrentForm;
                // As in the add handler, a new document is built and filled from the form. Here it
                // is kept in tempUdo so that OnFormDataUpdateAfter can use it.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ReasonType);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                #region Code
                // If the document rejects the update, the event is cancelled and tempForm is
                // released here. Apart from the catch below, OnFormDataUpdateAfter is the only
                // other place that releases it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((tempUdo as IUDOBean).ErrorDescription)));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // tempForm can be null here, for example when reading CurrentForm threw before the
                // field was assigned, so a release is attempted only when a form is stored.
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This handler relies on tempUdo and tempForm having been set by OnFormDataUpdateBefore
        /// for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Code
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here and again in the catch block, so an error while
                // loading does not leave it frozen.
                tempForm.Freeze(false);
                #endregion
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened, so the event is not cancelled. The error is
                // shown on the status bar and registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The stored form is released on both the success and error paths. Setting the
                // field to null stops a later handler from releasing the same object again.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IReason udoObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ReasonType);
                (udoObject as UIUDOBean).LoadFromForm(currentForm, true);
                #region Code
                // CanDelete decides whether the record may be removed. If it returns false, the
                // delete is cancelled with a translated message that takes no argument.
                if (!(udoObject as IUDOBean).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // When the delete is allowed, the same four user data sources cleared after an
                    // add are emptied before the delete goes ahead.
                    SAPbouiCOM.DataSource ds = currentForm.DataSources;
                    SAPbouiCOM.UserDataSources us = ds.UserDataSources;
                    SAPbouiCOM.UserDataSource dsRnGrCod = us.Item("RnGrCodDs");
                    SAPbouiCOM.UserDataSource dsRnGrNam = us.Item("RnGrNamDs");
                    SAPbouiCOM.UserDataSource dsRnGrRmk = us.Item("RnGrRmkDs");
                    SAPbouiCOM.UserDataSource dsRnUse = us.Item("RnUseDs");
                    try {
                        dsRnGrCod.ValueEx = "";
                        dsRnGrNam.ValueEx = "";
                        dsRnGrRmk.ValueEx = "";
                        dsRnUse.ValueEx = "";
                    }
                    finally
                    {
                        // This inner finally releases the data source objects even if clearing
                        // them throws. The outer finally still unfreezes and releases the form
                        // afterwards.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnUse);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnGrRmk);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnGrNam);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsRnGrCod);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IReason udoObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ReasonType);
                (udoObject as UIUDOBean).LoadFromForm(currentForm, true);
                #region Code
                (udoObject as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // After a load, a form in view mode stays read-only. Any other mode, such as add
                // or update mode, is switched to OK mode, which marks the freshly loaded data as
                // unchanged.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Load errors do not cancel anything. The error is displayed on the status bar and
                // registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_Reason are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive string match, so events from every other
            // form type are ignored by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
