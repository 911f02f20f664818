/*
 * Handles the sampling table form's data events in SAP Business One. For add, update, delete and
 * load, it creates a sampling table document from the factory, fills it from the form, and lets
 * the document validate the data or write values back. Failures on add, update and delete go
 * through SetBubbleEvent with false and a translated message, and are also registered with the
 * exception handler. Update is split across two calls: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back, so the before call
 * must run first.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SpecialFields;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {


        public SamplingTableDataEventHandler()
        {

        }
        #region From
        /// <summary>
        /// Freezes the form, loads a document from its current fields, then lets
        /// LoadToFormBeforeAdd check the data and write values back. A false result stops the add
        /// with the document's ErrorDescription. The unfreeze and COM release sit in finally, so
        /// they run on success, on failure and on an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTableDocument);
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }

                }
                catch (Exception ex)
                {
                    // An exception produces the same add error, with the exception message in
                    // place of ErrorDescription, so the user sees one message format either way.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is unfrozen before it is released, and the form reference must not
                    // be used after this call.
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // An exception escaping the inner handler, such as one thrown while reading
                // CurrentForm or inside finally, is rethrown unchanged.
                throw;
            }
        }
        /// <summary>
        /// There is no work after an add, because the add path stores nothing in tempForm or
        /// tempUdo.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Keeps the form and the document loaded from it in tempForm and tempUdo, so
        /// OnFormDataUpdateAfter reuses the same objects. The form is not released here because the
        /// after step still uses it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTableDocument) as ISamplingTable;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // If LoadToFormBeforeUpdate returns false, the update is stopped and the
                    // message carries the document's ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes tempUdo back into tempForm and unfreezes the form on both the success path and
        /// the error path. It relies on OnFormDataUpdateBefore having set both fields in an earlier
        /// call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {

                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // Errors here are only shown on the status bar and logged; nothing is stopped
                    // through SetBubbleEvent.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Builds the document from the form and asks CanDelete. A false result stops the delete
        /// with a fixed translated message that takes no argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTableDocument);
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }


                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Fills the document from the loaded form and runs LoadToFormAfterLoad, which may write
        /// values back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTableDocument);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode stays in view mode; any other mode is set to OK mode, so
                    // the just-loaded data counts as unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    { form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE; }
                }
                catch (Exception ex)
                {
                    // Load errors only go to the status bar and the log.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        #endregion

        /// <summary>
        /// Returns true only when FormTypeEx exactly equals DORBEFEN_SamplingTbl, the same id given
        /// in the EnableEvent attribute. The string comparison is case sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
