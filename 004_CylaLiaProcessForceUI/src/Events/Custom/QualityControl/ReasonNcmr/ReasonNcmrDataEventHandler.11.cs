/*
 * Validates and refreshes the reason NCMR form around its add, update, delete and load data
 * events. For add, update and delete, the handler builds a document object through the factory,
 * fills it from the form, and lets it validate. A failed check or an exception cancels the event
 * with a translated message. Update spans two events: the before handler keeps the form and
 * document in tempForm and tempUdo, and the after handler writes the document back to the form and
 * releases it. After add and before delete, the four group-related user data sources are reset to
 * empty strings.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using PostSharp.Patterns.Diagnostics;
using ComTools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    partial class ReasonNcmrDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the document is built, so the form does not redraw during the
        /// work. LoadFromForm copies the form's values into the document, and LoadToFormBeforeAdd
        /// then decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                theForm.Freeze(true);
                var udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.otReasonNcmr);

                ((UIUDOBean)udo).LoadFromForm(theForm, true);
                // A false result cancels the add through SetBubbleEvent(false, ...). The message
                // carries the document's own ErrorDescription.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(theForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (System.Exception x)
            {
                // An exception also cancels the add, and the exception is logged as well as shown.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", x.Message));
                ExceptionHandler.RegisterError(x.Message, true, x);
            }
            finally
            {
                // Runs whether or not the add succeeded. Without it, a failed add would leave the
                // form frozen and its COM reference held.
                theForm.Freeze(false);
                ComTools.Memory.ReleaseComObject(theForm);
            }
        }

        /// <summary>
        /// Once the add has gone through, the user data sources RnGrCodDs, RnGrNamDs, RnGrRmkDs and
        /// RnUseDs are set to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            var ds = theForm.DataSources;
            var uds = ds.UserDataSources;
            var RnGrCodDs = uds.Item("RnGrCodDs");
            var RnGrNamDs = uds.Item("RnGrNamDs");
            var RnGrRmkDs = uds.Item("RnGrRmkDs");
            var RnUseDs = uds.Item("RnUseDs");
            try
            {
                theForm.Freeze(true);
                RnGrCodDs.ValueEx = "";
                RnGrNamDs.ValueEx = "";
                RnGrRmkDs.ValueEx = "";
                RnUseDs.ValueEx = "";
            }
            finally
            {
                theForm.Freeze(false);
                // Releases the COM objects in reverse order of acquisition: the data source items
                // first, then the collections, and the form last.
                ComTools.Memory.ReleaseComObject(RnUseDs);
                ComTools.Memory.ReleaseComObject(RnGrRmkDs);
                ComTools.Memory.ReleaseComObject(RnGrNamDs);
                ComTools.Memory.ReleaseComObject(RnGrCodDs);
                ComTools.Memory.ReleaseComObject(uds);
                ComTools.Memory.ReleaseComObject(ds);
                ComTools.Memory.ReleaseComObject(theForm);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does not release the form on success. tempForm and
        /// tempUdo stay set for OnFormDataUpdateAfter to use, so this method must run before that
        /// one.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.otReasonNcmr);

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    // Cancels the update with the document's error text. The form is then released
                    // and tempForm nulled, because no after-update step should use it.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    ComTools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception x)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", x.Message));
                ExceptionHandler.RegisterError(x.Message, true, x);
                // The check guards against an exception thrown before
                // businessObjectInfo.CurrentForm was stored.
                if (tempForm != null)
                    ComTools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo left by OnFormDataUpdateBefore. It pushes the document's
        /// state back onto the saved form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception x)
            {
                tempForm.Freeze(false);
                // Update errors here go to the status bar rather than cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", x.Message);
                ExceptionHandler.RegisterError(x.Message, true, x);
            }
            finally
            {
                // Releases and clears the shared form on every path, so a later update starts from
                // the values set by OnFormDataUpdateBefore.
                ComTools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                theForm.Freeze(true);
                var udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.otReasonNcmr);

                ((UIUDOBean)udo).LoadFromForm(theForm, true);
                // Deletion is refused when the document reports that it cannot be deleted. The
                // return inside the try still runs the outer finally, so the form is unfrozen and
                // released.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                var ds = theForm.DataSources;
                var uds = ds.UserDataSources;
                var RnGrCodDs = uds.Item("RnGrCodDs");
                var RnGrNamDs = uds.Item("RnGrNamDs");
                var RnGrRmkDs = uds.Item("RnGrRmkDs");
                var RnUseDs = uds.Item("RnUseDs");
                // The inner try/finally releases the data source objects even if clearing them
                // throws. The outer catch then cancels the delete.
                try
                {
                    RnGrCodDs.ValueEx = "";
                    RnGrNamDs.ValueEx = "";
                    RnGrRmkDs.ValueEx = "";
                    RnUseDs.ValueEx = "";
                }
                finally
                {
                    ComTools.Memory.ReleaseComObject(RnUseDs);
                    ComTools.Memory.ReleaseComObject(RnGrRmkDs);
                    ComTools.Memory.ReleaseComObject(RnGrNamDs);
                    ComTools.Memory.ReleaseComObject(RnGrCodDs);
                    ComTools.Memory.ReleaseComObject(uds);
                    ComTools.Memory.ReleaseComObject(ds);
                }
            }
            catch (System.Exception x)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", x.Message));
                ExceptionHandler.RegisterError(x.Message, true, x);
            }
            finally
            {
                theForm.Freeze(false);
                ComTools.Memory.ReleaseComObject(theForm);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and lets LoadToFormAfterLoad write
        /// its derived values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var theForm = businessObjectInfo.CurrentForm;
            try
            {
                theForm.Freeze(true);
                var udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.otReasonNcmr);

                ((UIUDOBean)udo).LoadFromForm(theForm, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(theForm);
                
                // A form opened in view mode stays in view mode. Any other mode, for example add
                // or update after the load changed fields, is set to OK, so the loaded record
                // counts as unchanged.
                if (theForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    theForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception x)
            {
                // Load errors are shown on the status bar and logged, and the event is not
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", x.Message);
                ExceptionHandler.RegisterError(x.Message, true, x);
            }
            finally
            {
                theForm.Freeze(false);
                ComTools.Memory.ReleaseComObject(theForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only a form whose FormTypeEx exactly equals the type named in the EnableEvent
            // attribute is handled. Any other form type returns false.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
            
            return result;
        }
    }
}
