/*
 * Runs data-event logic for SAP Business One forms whose type is "DORBEFEN_Defect". Each handler
 * builds a defect document from the form's current values. Before add, update and delete, that
 * document can veto the operation, which SetBubbleEvent(false, ...) cancels with a translated
 * message. The after-add, after-update and after-load handlers refresh the form or clear helper
 * fields. The update pair shares state through two fields, so Before must run ahead of its own
 * After. Most handlers freeze the form while they work and release the COM objects they obtained
 * in finally blocks.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    /// <summary>
    /// The same string that HandleEvent compares against the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_Defect")]
    internal class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler() { }

        #region Add

        [Trace]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try so the finally block can unfreeze and release it on
            // every path through the try.
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redrawing while the document reads and writes the form; the
                // finally block always undoes it.
                Form.Freeze(true);

                // A new document object is created for each event and then filled from the form's
                // current values.
                IDefect udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                udo.LoadFromForm(Form, true);

                // A false result means the document refused or failed to prepare the add. The add
                // is cancelled and ErrorDescription is shown inside the translated message.
                if (!udo.LoadToFormBeforeAdd(Form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a record whose preparation failed is not
                // saved; the error is logged as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        [Trace]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            var dataSource = Form.DataSources;
            var userDataSources = dataSource.UserDataSources;

            // These four user data sources are cleared after a successful add, so the next entry
            // starts with empty helper fields.
            var DfGrCodDs = userDataSources.Item("DfGrCodDs");
            var DfGrNamDs = userDataSources.Item("DfGrNamDs");
            var DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
            var DfUseDs = userDataSources.Item("DfUseDs");

            try
            {
                Form.Freeze(true);
                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";
            }
            finally
            {
                Form.Freeze(false);
                // Release runs in reverse order of acquisition: the four data sources, then their
                // collection, then the form.
                Memory.ReleaseComObject(DfUseDs);
                Memory.ReleaseComObject(DfGrRmkDs);
                Memory.ReleaseComObject(DfGrNamDs);
                Memory.ReleaseComObject(DfGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(Form);
            }
        }

        #endregion Add

        #region Update

        /// <summary>
        /// The update Before and After events share these fields, so each update's After step
        /// relies on the state its own Before step left here; the After step releases the form,
        /// or the Before step when it cancels the update.
        /// </summary>
        Form tempForm;
        /// <summary>
        /// Holds the document prepared in OnFormDataUpdateBefore, so OnFormDataUpdateAfter can
        /// write the same values back.
        /// </summary>
        IDefect tempUdo;

        [Trace]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a field rather than released, because OnFormDataUpdateAfter needs the same
            // form to push the prepared record back onto it; a cancelled update releases it here.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Each update replaces the document left by the previous update.
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                tempUdo.LoadFromForm(tempForm, true);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                // An exception cancels the update the same way a false result does, and it is also
                // logged.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Trace]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                // Writes the document prepared before the save back onto the form.
                tempUdo.LoadToForm(tempForm);
                // Unfreezing here matches the Freeze(true) above; both paths unfreeze so a failed
                // refresh never leaves the form frozen.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so an error cannot cancel it; it
                // is only shown on the status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form held since the Before step, on both success and failure.
                Memory.ReleaseComObject(tempForm);
            }
        }

        #endregion Update

        #region Delete

        [Trace]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;

            try
            {
                Form.Freeze(true);

                IDefect udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                udo.LoadFromForm(Form, true);

                // When CanDelete returns false the delete is cancelled with a message. The return
                // still passes through the outer finally, so the form is unfrozen and released.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                var dataSource = Form.DataSources;
                var userDataSources = dataSource.UserDataSources;

                // The helper fields are cleared only once deletion has been allowed.
                var DfGrCodDs = userDataSources.Item("DfGrCodDs");
                var DfGrNamDs = userDataSources.Item("DfGrNamDs");
                var DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
                var DfUseDs = userDataSources.Item("DfUseDs");

                try
                {
                    DfGrCodDs.ValueEx = "";
                    DfGrNamDs.ValueEx = "";
                    DfGrRmkDs.ValueEx = "";
                    DfUseDs.ValueEx = "";
                }
                finally
                {
                    // This inner finally releases the data sources even if clearing them throws.
                    // That exception then reaches the outer catch, which cancels the delete.
                    Memory.ReleaseComObject(DfUseDs);
                    Memory.ReleaseComObject(DfGrRmkDs);
                    Memory.ReleaseComObject(DfGrNamDs);
                    Memory.ReleaseComObject(DfGrCodDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        #endregion Delete

        #region Load

        [Trace]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);

                IDefect udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                udo.LoadFromForm(Form, true);

                // Refreshes the form from the record that has just been loaded.
                udo.LoadToFormAfterLoad(Form);

                // Except in view mode, the form is set to OK mode, so the freshly loaded record
                // shows no pending changes while a read-only form stays read-only.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // A failure after loading cannot cancel anything, so it is only displayed and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        #endregion

        #region HandleEvent

        [Trace]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of exactly this type are handled; the ordinal comparison makes a case
            // difference return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }

        #endregion HandleEvent
    }
}
