/*
 * Checks and fills the inspector group form around each add, update, delete and load. Each handler
 * uses an inspector group object that the factory creates and that is filled from the form.
 * Before-handlers cancel the action with a translated message when the object refuses it or when
 * an exception is thrown and logged. An update spans two calls: OnFormDataUpdateBefore keeps the
 * form and the object in fields, and OnFormDataUpdateAfter writes the object back, releases the
 * form and sets the field to null. Because the field is set to null after every release, a form
 * left by an unfinished update is released when the next update starts.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.EventArgs;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Identifiers;
using CylaLia.ProcessForce.API.Documents.IntegratedInventory;
using CylaLia.ProcessForce.API.Documents.IntegratedInventory.IssueNotice;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using SAPbobsCOM;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The object checks and adjusts the form values before the add, and a false result cancels
        /// the add with the object's error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing during the check, and the finally block
                // always unfreezes it.
                tempForm.Freeze(true);

                IInspectorGroup tempInspectorGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);

                tempInspectorGroup.LoadFromForm(tempForm, true);
                if (!tempInspectorGroup.LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempInspectorGroup.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a check that fails part way never lets the
                // record be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // This releases the COM reference taken from CurrentForm. The local variable hides
                // the tempForm field, so add, delete and load leave the update state alone.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

            return;
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // no action
        }

        /// <summary>
        /// Holds the form between the two update handlers. If the check fails, it is released and
        /// set to null at once. If the check passes, it stays set until the finally block in
        /// OnFormDataUpdateAfter clears it.
        /// </summary>
        Form tempForm;
        /// <summary>
        /// Object built from the form before the update and kept so that OnFormDataUpdateAfter can
        /// write its values back.
        /// </summary>
        IInspectorGroup tempUdo;

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is released here only when the update is cancelled, because UpdateAfter
                // still needs it; one kept by an update that never reached UpdateAfter goes first.
                if (tempForm != null)
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                tempUdo.LoadFromForm(tempForm, true);
                // A false result cancels the update with the object's error text.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    // Setting the field to null stops the next update from releasing the same form
                    // a second time.
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                // Whether or not the form was obtained before the exception, the field ends up
                // null and the update is cancelled.
                tempForm = null;
            }
        }

        /// <summary>
        /// Runs only after an update that was allowed, and depends on tempForm and tempUdo from
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the object's values back into the form after the update has been saved.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen on both paths, so a failed reload never leaves it frozen.
                tempForm.Freeze(false);
                // The update has already happened at this point, so a failure is only shown on the
                // status bar and logged.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block releases the form and clears the field on every path, so the
                // next OnFormDataUpdateBefore starts with an empty field.
                if (tempForm != null)
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IInspectorGroup tempInspectorGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);

                tempInspectorGroup.LoadFromForm(tempForm, true);
                // CanDelete decides whether the record may be removed, and a false result cancels
                // the delete with a translated message.
                if(!tempInspectorGroup.CanDelete())
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

            return;
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IInspectorGroup tempInspectorGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);

                tempInspectorGroup.LoadFromForm(tempForm, true);
                // After a record loads, the object is filled from the form and then writes its
                // after-load values back into it.
                tempInspectorGroup.LoadToFormAfterLoad(tempForm);

                // Writing values can mark the form as changed, so outside view mode it is reset to
                // OK mode and a record that was just loaded does not look edited.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

            return;
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to events from forms of type DORBEFEN_InspectorGrp.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp");
        }
    }
}
