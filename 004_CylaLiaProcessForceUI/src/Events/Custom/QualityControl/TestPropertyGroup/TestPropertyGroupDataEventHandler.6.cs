/*
 * Checks and refreshes the test property group form whenever the DORBEFEN_TestPrpGrp form adds,
 * updates, deletes or loads data. Each handler builds a new test property group document through
 * UdoFactoryClass and fills it from the form with LoadFromForm. The document then either writes
 * values back to the form or says whether the action may go ahead. A before-handler cancels the
 * event with SetBubbleEvent(false, message) when the document reports failure or throws. The
 * update pair shares the form and document stored by OnFormDataUpdateBefore, so
 * OnFormDataUpdateAfter depends on that call having run first.
 */
using aQual = CylaLia.Core.Authorization;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using PF_MenuItems = CylaLia.ProcessForce.Models.PF_MenuItems;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes.Keys;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler() : base() { }
        /// <summary>
        /// Runs before the add is saved; if LoadToFormBeforeAdd returns false, the add is cancelled
        /// and the document's ErrorDescription goes into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document writes to it, and the
                // finally block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The exception is both shown through the cancelled event's message and registered
                // with ExceptionHandler.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in instance state rather than locals so that
                // OnFormDataUpdateAfter can reload the same document into the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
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
        /// Refreshes the form from the document kept by OnFormDataUpdateBefore; an error here only
        /// appears on the status bar and the event is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // CanDelete decides from the data loaded off the form; a false result blocks the
                // delete with a fixed message that has no detail from the document.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // A form in view mode keeps that mode, and any other mode is set to OK, so the
                // form starts out unmodified after the load.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are only shown on the status bar; they are neither registered nor
                // used to cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_TestPrpGrp are handled, matching the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
