/*
 * Checks and syncs a sampling-table document during the SAP Business One form data events for form
 * type DORBEFEN_SamplingTbl. Each handler builds a new sampling-table object through
 * UdoFactoryClass and fills it from the form with LoadFromForm. It then asks that object to check
 * the data or write it back to the form. A false result or an exception cancels the event through
 * SetBubbleEvent with a translated message. Updates span two events that share tempForm and
 * tempUdo, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first for the same
 * form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReferenceTable;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.UDOFactory;
using CylaLia.ProcessForce.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    /// <summary>
    /// Registers the handler for the same form type that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler() : base()
        {

        }
        /// <summary>
        /// Before an add, the object may rewrite the form through LoadToFormBeforeAdd; a false
        /// return blocks the add and shows the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            ISamplingTable udo;
            try
            {
                form.Freeze(true);
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable);

                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and its message is logged through
                // ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs even when loading fails, so the form is never left frozen, and the
                // form reference is released once the handler is done.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }


        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// The form and object go into fields rather than locals because OnFormDataUpdateAfter
        /// reuses them; the form is released there, not here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable) as ISamplingTable;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes the object's state back to the form kept by the before handler; because the
        /// update has already gone through, errors only reach the status bar and do not cancel
        /// anything.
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
                // The form is unfrozen here as well, because the unfreeze inside the try is
                // skipped when LoadToForm throws.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable);

                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the loaded document may be removed; a false result
                // stops the delete with a fixed message that has no detail.
                if (!udo.CanDelete())
                {

                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable);

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // After a load, a form that is not in view mode is set to OK mode, so it opens as
                // unchanged; view mode stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                { 
                    form.Mode = BoFormMode.fm_OK_MODE; 
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Only forms whose FormTypeEx is exactly DORBEFEN_SamplingTbl are handled; any other form
        /// type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
