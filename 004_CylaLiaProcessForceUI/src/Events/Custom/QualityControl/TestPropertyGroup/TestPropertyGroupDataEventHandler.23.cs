/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_TestPrpGrp". Add, update, delete and
 * load each create a test property group document through the factory and fill it from the current
 * form. The document then validates or writes back to the form. A false result or an exception in
 * a Before event cancels that event through SetBubbleEvent with a translated message. Update is
 * split across two events: Before stores the form and document in tempForm and tempUdo, and After
 * reuses them, so After relies on a preceding Before.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Items;
using System;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.UserForms;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is committed. A false return from LoadToFormBeforeAdd vetoes the
        /// add, and the document's ErrorDescription becomes the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze suspends form redraw while the document reads and rewrites it. The
                // finally block unfreezes the form on every path, including exceptions.
                currentForm.Freeze(true);
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(currentForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));

                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                // Releases the form's COM reference once the add check has finished, after
                // unfreezing.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals so that OnFormDataUpdateAfter can write this
                // same document back onto this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // A false return vetoes the update, and the document's ErrorDescription is shown
                // in the message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));

                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes the document captured in OnFormDataUpdateBefore back to the form. Errors here are
        /// only shown on the status bar; nothing is cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(currentForm, true);
                // The delete check runs on the document as loaded from the form. Returning early
                // still passes through finally, so the form is unfrozen.
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));

                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the document is rebuilt from the form and then rewrites the form
        /// through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                ITestPropertyGroup tempUdo = (ITestPropertyGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(currentForm, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(currentForm);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // reload. For example, a form in update mode becomes OK mode here.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events whose form type matches the attribute's form ID are routed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
