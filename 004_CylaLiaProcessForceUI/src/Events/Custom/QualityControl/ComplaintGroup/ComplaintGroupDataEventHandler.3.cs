/*
 * Handles data events for the form of type DORBEFEN_ComplaintGrp. Before an add, update or delete,
 * each handler copies the form's values into a new complaint group document. That document then
 * decides whether the action may go ahead, and SetBubbleEvent(false, message) cancels it if not.
 * After an add or a load, the handlers adjust the form. Every handler freezes the form while it
 * works and releases the form's COM reference when done. Updates span two calls:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them back, so the two must run in that order for the same update.
 */
using CylaLia.Core.SAPTables;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        public ComplaintGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The document checks the form's values and decides whether the add may proceed. If it
        /// returns false, the add is cancelled and the document's ErrorDescription is shown inside
        /// the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items. The finally block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                // A new document is created for each event, so no state carries over from earlier
                // events.
                IComplaintGroup ComplaintGrp = ((IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup));
                ((UIUDOBean)ComplaintGrp).LoadFromForm(tempForm, true);

                // The branch is empty when LoadToFormBeforeAdd succeeds, so the add goes ahead
                // with whatever that call left on the form.
                if (((UIUDOBean)ComplaintGrp).LoadToFormBeforeAdd(tempForm))
                {
                }
                else
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ComplaintGrp.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, using the same translated text with the
                // exception message, and is then registered with ExceptionHandler.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// After a successful add, the CustCbx, SuppCbx and IntCbx items are enabled. There is no
        /// catch, so an exception still reaches the caller, but only after the finally block has
        /// unfreezes and released the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempForm.Items.Item("CustCbx").Enabled = true;
                tempForm.Items.Item("SuppCbx").Enabled = true;
                tempForm.Items.Item("IntCbx").Enabled = true;
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }//OnFormDataAddAfter

        /// <summary>
        /// Before an update the form and the document built from it are kept in the tempForm and
        /// tempUdo fields rather than locals, because OnFormDataUpdateAfter reuses both, so the
        /// form is released here only when the update is cancelled and that handler does not run.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields, not locals, so that OnFormDataUpdateAfter works with this same
                // form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = ((IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup));
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                }
                else
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document stored by OnFormDataUpdateBefore back into the stored form. This
        /// handler does not call SetBubbleEvent. An error is instead shown on the status bar and
        /// registered.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The stored form is released on every path, which ends the two handlers' shared
                // use of it for this update.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Cancels a delete when the document built from the form reports that CanDelete is false.
        /// The message for that case takes no parameters, unlike the one used for exceptions.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IComplaintGroup ComplaintGrp = ((IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup));
                ((UIUDOBean)ComplaintGrp).LoadFromForm(tempForm, true);

                if (ComplaintGrp.CanDelete())
                {
                }
                else
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IComplaintGroup ComplaintGrp = ((IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup));
                ((UIUDOBean)ComplaintGrp).LoadFromForm(tempForm, true);
                ((UIUDOBean)ComplaintGrp).LoadToFormAfterLoad(tempForm);

                // A form that is not in view mode is set to OK mode after loading, so view mode is
                // the only mode this handler leaves unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {//If we are NOT in view mode,mode is OK
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // A failed load cancels nothing here. The error is shown on the status bar and
                // registered, and the form is still unfrozen and released.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ComplaintGrp are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
                // Uses exact, case-sensitive string equality, and the value is the same one named
                // in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
