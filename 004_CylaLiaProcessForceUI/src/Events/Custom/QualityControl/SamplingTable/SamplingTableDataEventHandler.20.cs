/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_SamplingTbl" form. Each
 * event builds a sampling table document through UdoFactoryClass and fills it from the form with
 * LoadFromForm. Before-events cancel the operation through SetBubbleEvent(false, message) when
 * validation fails, CanDelete refuses, or an exception occurs. The load and after-update handlers
 * report errors on the status bar instead. The update path shares tempUdo and tempForm:
 * OnFormDataUpdateBefore sets them, and OnFormDataUpdateAfter writes the document back to the form
 * and releases it.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Modals;
using CylaLia.Core.UI.Forms.Modals.Wizards;
using CylaLia.Core.UI.Forms.CommonFormBar.Bars;
using CylaLia.Core.UI.Forms.CommonFormBar;
using SAPbobsCOM;
using CylaLia.Core.UI.Windows;
using CylaLia.Core.UI.BarsAssociatedWithForm;
using KeyValue = CylaLia.Core.UI.BarsAssociatedWithForm.KeyValue;
using CylaLia.Core.UI.MatrixHelper;
using CylaLia.ProcessForce.API.UI.Tools;
using static CylaLia.ProcessForce.API.UI.Tools.FormTools;
using CylaLia.Core.Dtos;
using Newtonsoft.Json;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableDataEventHandler : ApplicationDataEvent
    {

        public SamplingTableDataEventHandler()
        {
        }


        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, and the message carries the
        /// document's ErrorDescription. The form is frozen during the check and is unfrozen and
        /// released on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.doSamplingTbl);
                (samplingTable as UIUDOBean).LoadFromForm(form);
                if (!(samplingTable as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            samplingTable.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }

            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Takes no action after an add, so unlike the reason handler no data sources are cleared
        /// here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// The document kept from the before-update event for use in the after-update event.
        /// </summary>
        ISamplingTable tempUdo;
        /// <summary>
        /// Set by OnFormDataUpdateBefore, and released and set to null only in
        /// OnFormDataUpdateAfter.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.doSamplingTbl) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update. In that case tempForm and tempUdo stay set.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription));


            }

            catch (Exception e)
            {

                // Any exception cancels the update and is registered, and the message is passed
                // with the cancel.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }

        }

        /// <summary>
        /// Expects tempUdo and tempForm from OnFormDataUpdateBefore. LoadToForm refreshes that form
        /// from the document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }

            catch (Exception e)
            {
                tempForm.Freeze(false);

                // Unlike the before event, errors here are shown on the status bar and registered
                // instead of cancelling anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }
            finally
            {
                // The check skips the release when no before event set tempForm. Either way the
                // field ends as null.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }


        }

        /// <summary>
        /// Cancels the delete when CanDelete on the document loaded from the form returns false. No
        /// user data sources are cleared here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.doSamplingTbl);
                (samplingTable as UIUDOBean).LoadFromForm(form);
                if (!samplingTable.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and LoadToFormAfterLoad
        /// adjusts the form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.doSamplingTbl);
                (samplingTable as UIUDOBean).LoadFromForm(form);
                (samplingTable as UIUDOBean).LoadToFormAfterLoad(form);


                // View mode is kept. Every other mode, for example update mode, becomes OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, threadSecurity: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to data events whose FormTypeEx equals "DORBEFEN_SamplingTbl".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }

    }
}
