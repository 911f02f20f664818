/*
 * Handles SAP Business One data events for the DORBEFEN_ReasonNcmr form by handing validation and
 * form syncing to an IReasonNcmr object, which the factory creates and fills from the current
 * form. The add, update and delete before-events cancel the operation through SetBubbleEvent with
 * a translated message when the object rejects it or an exception is thrown. The update and load
 * after-events can only report errors on the status bar. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and the object in fields, and OnFormDataUpdateAfter
 * reuses them and then releases them.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set to null each time the form is released, so a non-null value means an update begun in
        /// OnFormDataUpdateBefore is still pending.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        private IReasonNcmr tempUdo;

        public ReasonNcmrDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the object reads and writes its values; the finally
                // block unfreezes it even when an exception is thrown.
                oForm.Freeze(true);
                IReasonNcmr reasonNcmr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                reasonNcmr.LoadFromForm(oForm, true);

                // A false result rejects the add, and the object's ErrorDescription is passed into
                // the translated message. SetBubbleEvent(false, ...) stops SAP from saving the
                // record.
                if (!reasonNcmr.LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", reasonNcmr.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The exception is logged after the add has already been cancelled, so the user
                // sees the translated message.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
                // Releases the COM reference taken from CurrentForm, whether the method succeeds,
                // cancels or fails.
                Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            // Each COM object in the chain is kept in its own variable so the finally block can
            // release them one by one, in the reverse order they were obtained.
            SAPbouiCOM.DataSource dm = oForm.DataSources;
            SAPbouiCOM.UserDataSources userDataSource = dm.UserDataSources;
            SAPbouiCOM.UserDataSource rnGrCod = userDataSource.Item("RnGrCodDs");
            SAPbouiCOM.UserDataSource rnGrNam = userDataSource.Item("RnGrNamDs");
            SAPbouiCOM.UserDataSource rnGrRmk = userDataSource.Item("RnGrRmkDs");
            SAPbouiCOM.UserDataSource rnUse = userDataSource.Item("RnUseDs");

            // There is no catch here, so an error clearing the values still goes to the caller,
            // but only after the form is unfrozen and released.
            try
            {
                oForm.Freeze(true);
                // After the add, the four user data sources (RnGrCodDs, RnGrNamDs, RnGrRmkDs,
                // RnUseDs) are set to empty strings. They are not part of the saved record, so
                // they must be cleared by hand.
                rnGrCod.ValueEx = "";
                rnGrNam.ValueEx = "";
                rnGrRmk.ValueEx = "";
                rnUse.ValueEx = "";
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(rnUse);
                Memory.ReleaseComObject(rnGrRmk);
                Memory.ReleaseComObject(rnGrNam);
                Memory.ReleaseComObject(rnGrCod);
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(dm);
                Memory.ReleaseComObject(oForm);
            }

        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are fields so that OnFormDataUpdateAfter can reuse the form
                // and the bean filled here; this handler must run first for the same update, and
                // releases the form only when it cancels the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);//Create instance of reasonNcmr class
                tempUdo.LoadFromForm(tempForm, true);//Load all data from Form to instance of reasonNcmr class
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))//By analogy - load data form instance of reasonNcmr class to Active UI Form (if something was changed in instance of reasonNcmr class)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                // The null check is needed because the exception can be thrown before tempForm is
                // assigned.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Depends on OnFormDataUpdateBefore having filled both tempForm and tempUdo for
                // this same update. LoadToForm writes the object's state back to the form after
                // SAP has saved it.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Freeze(false) is called in both the success path and the error path, before the
                // finally block releases the form.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The form is always released and the field cleared here, so each update must
                // begin again at OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IReasonNcmr reasonNcmr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);

                reasonNcmr.LoadFromForm(oForm, true);
                // When CanDelete returns false, the delete is cancelled with a generic message and
                // no details. The return still runs the outer finally, which unfreezes and
                // releases the form.
                if (!reasonNcmr.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // The data sources are fetched only after the delete is allowed. Their values are
                // cleared before the delete goes ahead, in the same way as after an add.
                SAPbouiCOM.DataSource dm = oForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSource = dm.UserDataSources;
                SAPbouiCOM.UserDataSource rnGrCod = userDataSource.Item("RnGrCodDs");
                SAPbouiCOM.UserDataSource rnGrNam = userDataSource.Item("RnGrNamDs");
                SAPbouiCOM.UserDataSource rnGrRmk = userDataSource.Item("RnGrRmkDs");
                SAPbouiCOM.UserDataSource rnUse = userDataSource.Item("RnUseDs");

                try
                {
                    rnGrCod.ValueEx = "";
                    rnGrNam.ValueEx = "";
                    rnGrRmk.ValueEx = "";
                    rnUse.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(rnUse);
                    Memory.ReleaseComObject(rnGrRmk);
                    Memory.ReleaseComObject(rnGrNam);
                    Memory.ReleaseComObject(rnGrCod);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(dm);
                }
            }
            catch (Exception e)
            {
                // Any failure during the check or the clearing cancels the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IReasonNcmr reasonNcmr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);

                reasonNcmr.LoadFromForm(oForm, true);
                // LoadToFormAfterLoad lets the object adjust the form after SAP loads a record
                // into it.
                reasonNcmr.LoadToFormAfterLoad(oForm);

                // Puts the form back in OK mode so that values written by LoadToFormAfterLoad do
                // not leave it in update mode. View mode is left as it is.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // The load has already happened, so the error is shown on the status bar instead
                // of cancelling anything.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly "DORBEFEN_ReasonNcmr" reach the
            // handlers above. This is the same string used in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }

    }
}
