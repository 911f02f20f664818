/*
 * Validates and synchronizes Inspection Level form data around SAP Business One add, update,
 * delete and load events. Each handler builds an inspection-level document through the UDO factory
 * and fills it from the form. It then asks the document to validate the data or to write values
 * back. A failed check cancels the event with a translated message through SetBubbleEvent(false,
 * ...). Update is split in two: the before handler stores the form and document in the shared
 * tempForm and tempUdo fields, and the after handler reuses them, so the two must run in that
 * order for the same update. HandleEvent limits the class to forms whose FormTypeEx matches its
 * event key.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a record is added and cancels the add when LoadToFormBeforeAdd returns
        /// false, putting the document's ErrorDescription into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while the document reads and writes form items; the
                    // finally block unfreezes the form and releases the COM object on every path.
                    form.Freeze(true);
                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_InspectionLevel) as IInspectionLevel;
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    if ((udo as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception exc)
                {
                    // Any exception also cancels the add, so a record is not saved after a failure
                    // while loading or checking; the error is logged as well.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
                
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike add, the form and document are kept in fields so that OnFormDataUpdateAfter can
        /// write the same document back after the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_InspectionLevel) as IInspectionLevel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // The form is released here only on the failure paths; on success it stays
                    // held in tempForm for OnFormDataUpdateAfter to use and then release.
                    if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                    Memory.ReleaseComObject(tempForm);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        /// <summary>
        /// Reuses the tempUdo and tempForm set by OnFormDataUpdateBefore and writes the document's
        /// values back to the form. Errors are shown on the status bar instead of cancelling,
        /// because this runs after the update.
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
                catch (Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    // Releases the form that has been held in tempForm since the before handler.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        /// <summary>
        /// Blocks deletion when the document's CanDelete returns false, giving a
        /// data-cannot-be-deleted message; any exception cancels the delete too.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_InspectionLevel) as IInspectionLevel;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (udo.CanDelete() == false)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, the document is rebuilt from the form, and LoadToFormAfterLoad
        /// writes its values back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_InspectionLevel) as IInspectionLevel;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view is reset to OK mode, so a loaded record shows as
                    // unchanged even after LoadToFormAfterLoad has written to the form.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception Error)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when FormTypeEx equals the key named in the EnableEvent attribute on
        /// this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";

            }
            catch (Exception Error)
            {
                throw;
            }
        }
    }
}
