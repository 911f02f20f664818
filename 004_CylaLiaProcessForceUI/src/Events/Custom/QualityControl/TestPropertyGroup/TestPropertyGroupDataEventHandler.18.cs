/*
 * Runs validation and form refresh for the test property group form's add, update, delete and load
 * events, and HandleEvent limits these handlers to forms with that exact type. Each handler
 * creates a new test property group document through the factory, fills it from the current form,
 * and hands the check or refresh to that document. Before-add, before-update and before-delete
 * failures call SetBubbleEvent(false, ...) with a translated message. The update pair shares
 * state: the before-update handler stores the form and document in the tempForm and tempUdo
 * fields, and the after-update handler reuses them, so it depends on the before-update handler
 * running first on this instance.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Extensions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Declared outside the try so the finally block can still reach the form if a later
            // step throws.
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it; the finally block always unfreezes it.
                    form.Freeze(true);
                    ITestPropertyGroup udo = ((ITestPropertyGroup)UdoFactoryClass.CreateDocument(objectType: ObjectTypes.PF_TestPrpGrp)) as ITestPropertyGroup;
                    udo.LoadFromForm(form);

                    // A false result means the document rejected the add, and its ErrorDescription
                    // supplies the detail for the message.
                    if (!udo.LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception e)
                {
                    // An exception is handled like a rejection, and it is also passed to the
                    // central error handler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    
                }
                finally
                {
                    form.Freeze(false);
                    // This is the only handler here that releases the COM form reference, and it
                    // does so after unfreezing.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an add succeeds.
            try
            {
            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so the after-update handler can reload the
                // same form from the same document.
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = ((ITestPropertyGroup)UdoFactoryClass.CreateDocument(objectType: ObjectTypes.PF_TestPrpGrp)) as ITestPropertyGroup;
                this.tempUdo.LoadFromForm(tempForm);

                if (!this.tempUdo.LoadToFormBeforeUpdate(this.tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                
            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This refresh happens after the save, so errors here only appear on the status
                // bar and are not passed to SetBubbleEvent.
                this.tempUdo.LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITestPropertyGroup udo = ((ITestPropertyGroup)UdoFactoryClass.CreateDocument(objectType: ObjectTypes.PF_TestPrpGrp)) as ITestPropertyGroup;
                    udo.LoadFromForm(form);

                    // A refused delete gets a fixed message, without the document's
                    // ErrorDescription.
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // The form is unfrozen here, but unlike the add handler it does not release
                    // the COM reference.
                    form.Freeze(false);
                }

            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITestPropertyGroup udo = ((ITestPropertyGroup)UdoFactoryClass.CreateDocument(objectType: ObjectTypes.PF_TestPrpGrp)) as ITestPropertyGroup;
                    udo.LoadFromForm(form);
                    // Applies the document's post-load changes to the form while it is still
                    // frozen.
                    udo.LoadToFormAfterLoad(form);

                    // The form is returned to OK mode after the post-load writes, so a freshly
                    // loaded record does not open as edited; forms in view mode keep their
                    // read-only mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors only go to the status bar, and nothing is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            finally
            {
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The match is exact and case-sensitive, so any other form type skips every
                // handler in this class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
            }
            finally
            {
            }
        }
    }
}
