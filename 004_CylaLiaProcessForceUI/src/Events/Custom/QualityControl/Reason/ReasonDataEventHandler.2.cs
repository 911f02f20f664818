/*
 * Handles business-object data events for forms whose FormTypeEx is "DORBEFEN_Reason". Before add,
 * update and delete it fills a Reason object from the form and cancels the action with a
 * translated message when the object's checks fail or an exception occurs. After an add, and
 * before an allowed delete, it empties four user data sources. After a load it writes the object
 * back to the form and sets OK mode. An update is split between two handlers that share the
 * tempForm and tempUdo fields, so the before-handler must run first for the same update.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        public ReasonDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the form is read and written; the finally block
                // unfreezes and releases the form even when an exception is thrown.
                form.Freeze(true);
                // A new Reason object is filled from the form's current values, so the checks
                // below see exactly what the user entered.
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result from LoadToFormBeforeAdd means the add must not go ahead;
                // SetBubbleEvent(false, ...) stops it and shows the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }

            }
            catch (Exception exc)
            {
                // Any exception also cancels the add, so a failed check never lets the record be
                // saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, HaveToShowMessageBox: true, exception: exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            // These lookups happen outside the try, so if one throws, the method exits before the
            // form is frozen.
            var rnGrCodDs = userDataSources.Item("RnGrCodDs");
            var rnGrNamDs = userDataSources.Item("RnGrNamDs");
            var rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
            var rnUseDs = userDataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);

                // After a successful add, the four user data sources are reset to empty strings.
                rnGrCodDs.ValueEx = "";
                rnGrNamDs.ValueEx = "";
                rnGrRmkDs.ValueEx = "";
                rnUseDs.ValueEx = "";

            }
            finally
            {
                form.Freeze(false);
                // Released in the reverse order of acquisition: the items first, then the
                // collection, the data source and finally the form.
                Memory.ReleaseComObject(rnUseDs);
                Memory.ReleaseComObject(rnGrRmkDs);
                Memory.ReleaseComObject(rnGrNamDs);
                Memory.ReleaseComObject(rnGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);

            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Stored in a field rather than a local because OnFormDataUpdateAfter reads the
                // same form and object. For that reason the form is released here only on a cancel.
                tempForm = businessObjectInfo.CurrentForm;

                // The object is kept in a field because OnFormDataUpdateAfter writes it back to
                // the same form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When the checks fail, the update is cancelled and the stored form is released
                // and cleared, so no form is left held in the field.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                // The field is checked for null because the exception may have been thrown before
                // tempForm was set.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(exc.Message, HaveToShowMessageBox: true, exception: exc);
            }

        }

        /// <summary>
        /// Reuses the form and business object that OnFormDataUpdateBefore stored in fields, so it
        /// depends on that handler having run first for the same update. The form is released here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing comes after LoadToForm so the reload appears in a single redraw.
                tempForm.Freeze(false);

            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                // The update has already been saved at this point, so the error is only shown on
                // the status bar rather than bubbled back as a cancellation.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, HaveToShowMessageBox: true, exception: exc);
            }
            finally
            {
                // The release and reset happen here whether or not the reload succeeded, which
                // ends the pairing with OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {

                form.Freeze(true);
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // When CanDelete returns false, the delete is cancelled with a translated message;
                // returning here still runs the outer finally, which unfreezes and releases the
                // form.
                if (tempUdo.CanDelete() == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }


                // The user data sources are cleared only once the delete is known to be allowed.
                // The inner finally releases them even if an assignment throws, and the outer
                // catch then cancels the delete.
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                var rnGrCodDs = userDataSources.Item("RnGrCodDs");
                var rnGrNamDs = userDataSources.Item("RnGrNamDs");
                var rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                var rnUseDs = userDataSources.Item("RnUseDs");

                try
                {

                    rnGrCodDs.ValueEx = "";
                    rnGrNamDs.ValueEx = "";
                    rnGrRmkDs.ValueEx = "";
                    rnUseDs.ValueEx = "";

                }
                finally
                {
                    Memory.ReleaseComObject(rnUseDs);
                    Memory.ReleaseComObject(rnGrRmkDs);
                    Memory.ReleaseComObject(rnGrNamDs);
                    Memory.ReleaseComObject(rnGrCodDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }



            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, HaveToShowMessageBox: true, exception: exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }




        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;


            try
            {
                form.Freeze(true);

                // The object is filled from the freshly loaded form and then written back through
                // LoadToFormAfterLoad, which refreshes the displayed values.
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // Setting OK mode marks the loaded record as unchanged. A form in view mode is
                // left as it is, so a read-only form does not become editable.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                // Load errors are only reported on the status bar, since there is no action left
                // to cancel after a load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, HaveToShowMessageBox: true, exception: exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx equals "DORBEFEN_Reason", the same
            // string given to the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }

    }
}
