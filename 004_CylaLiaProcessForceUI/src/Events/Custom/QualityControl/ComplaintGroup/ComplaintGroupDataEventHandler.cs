/*
 * Runs the complaint group form's data events. Before add, update and delete it builds an
 * IComplaintGroup from the form contents; if that object rejects the data, it refuses the
 * operation through SetBubbleEvent(false, message). After add it re-enables three check boxes, and
 * after load it writes document values back to the form and sets OK mode. An update is split
 * across two calls that share tempUdo and tempForm, so OnFormDataUpdateBefore has to run before
 * OnFormDataUpdateAfter. HandleEvent limits all of this to forms whose FormTypeEx matches the
 * registered event name.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// The same string is checked again in HandleEvent, so changing one without the other stops the
    /// handler from matching.
    /// </summary>
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        #region AddBefore

        /// <summary>
        /// Validates a new record before it is saved; either a false result or a thrown exception
        /// cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the form is read and written; the finally block
                // unfreezes and releases the form on every path, including exceptions.
                currentForm.Freeze(true);
                // A fresh document with an empty key is created on each call, then filled from the
                // current form contents.
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                // A false result means the document refused the data, and its ErrorDescription
                // becomes the message shown.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",e.Message));
                // The error is reported to the user through the cancelled event and is also
                // recorded by the exception handler.
                ExceptionHandler.RegisterError(e.Message,true,e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }
        #endregion

        #region AddAfter
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // After a successful add, these three check boxes are made editable again.
                currentForm.Items.Item("CustCbx").Enabled = true;
                currentForm.Items.Item("SuppCbx").Enabled = true;
                currentForm.Items.Item("IntCbx").Enabled = true;
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }
        #endregion

        #region updateBefore

        /// <summary>
        /// These carry the document and form from OnFormDataUpdateBefore into
        /// OnFormDataUpdateAfter, and both are overwritten on each update.
        /// </summary>
        protected IComplaintGroup tempUdo = null;
        protected SAPbouiCOM.Form tempForm = null;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field rather than a local so that OnFormDataUpdateAfter
                // can reuse it. That is why this method releases it only when the update is
                // refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message,true,e);
            }
        }
        #endregion

        #region updateAfter

        /// <summary>
        /// Relies on the tempUdo and tempForm set by the preceding OnFormDataUpdateBefore call, and
        /// writes the document's values back to that saved form.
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
                // Unlike the before handlers, a failure here is only shown on the status bar and
                // is not passed to SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message,true,e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion

        #region deleteBefore
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                // CanDelete decides whether the group may be removed. A false answer cancels the
                // delete with a fixed message rather than an error description.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message,true,e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }
        #endregion

        #region loadAfter

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);

                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // View mode is left untouched; any other mode is reset to OK so freshly loaded
                // data is not treated as edited.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }
        #endregion
        #region handleEvent
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this type reach the handlers above, and all others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
        #endregion
    }
}
