/*
 * Hooks the data events of forms whose type is DORBEFEN_SamplingTbl and routes each one through a
 * sampling table document built from the form. Before add, update and delete, the handler loads a
 * new document from the form and cancels the event with a translated message if the document's
 * check fails. After load or update, it writes document data back to the form. The update pair
 * shares the tempForm and tempUdo fields, so the before handler must run first for the after
 * handler to have anything to work with.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Settings;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.ProcessForce.Core.UI.Forms.BaseForms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Q = CylaLia.ProcessForce.Database.Queries;
using CylaLia.ProcessForce.Database.Queries;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Core.UI.Forms.QualityControl;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh document from the form's current contents and lets LoadToFormBeforeAdd
        /// decide whether the add may proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form is frozen while the document reads and writes it, and the finally
                    // block always unfreezes it, even after an error.
                    tempForm.Freeze(true);
                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfSamplingTbl);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result vetoes the add, and the document's ErrorDescription is shown
                    // inside the translated add error.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including a null reference if the document is not a
                    // UIUDOBean, also cancels the add and is then registered.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    tempForm.Freeze(false);
                    // The form is released only after it is unfrozen, because Freeze still needs
                    // the reference.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }
        /// <summary>
        /// Unlike the other handlers, the form and document here are stored in fields and not
        /// released, because OnFormDataUpdateAfter reuses both.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfSamplingTbl) as ISamplingTable;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result from LoadToFormBeforeUpdate cancels the update, and the
                    // document's error text is shown.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Relies on the fields set by OnFormDataUpdateBefore and pushes the document's data back
        /// onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfreezing happens on both the success path and the error path.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    // Failures here are reported on the status bar instead of cancelling the
                    // event.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Deletion goes ahead only if the document built from the form reports CanDelete as true.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfSamplingTbl);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!((IUDOBean)tempUdo).CanDelete())
                    {
                        // Refusal uses its own translated message with no argument, unlike the
                        // exception path below, which passes the exception text.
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
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, the document reads the form and then writes its after-load data
        /// back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfSamplingTbl);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // View mode is left as it is. In any other mode, the form is reset to OK mode
                    // so it does not look edited after LoadToFormAfterLoad writes to it.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    // Load errors go to the status bar, because there is no event to cancel at
                    // this point.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the type named in the EnableEvent attribute are
            // handled; all others return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
