/*
 * Validates and prepares inspector group records when the form's data is added, updated or
 * deleted, and refreshes the form after a record loads. Each handler builds a new inspector group
 * document from the factory, fills it from the form's current contents, and lets the document
 * decide. In the before events, a false result or an exception sets the bubble event to false with
 * a translated message, which vetoes the action. Updating spans two events that share the fields
 * tempForm and tempUdo. OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter consumes and
 * clears them, so the after handler depends on the before handler having succeeded. HandleEvent
 * restricts all of this to one form type.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a fresh document, then lets LoadToFormBeforeAdd prepare it. A false
        /// return vetoes the add and passes the document's ErrorDescription into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SAPForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while it is read and written. The finally block unfreezes
                // it and releases the COM reference on every path, including the early return.
                SAPForm.Freeze(true);
                IInspectorGroup temp;

                temp = UdoFactoryClass.CreateDocument(ObjectTypes.CTInspectorGroup);
                ((UIUDOBean)temp).LoadFromForm(SAPForm, true);
                if (!((UIUDOBean)temp).LoadToFormBeforeAdd(SAPForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", temp.ErrorDescription));
                    return;
                }


            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                SAPForm.Freeze(false);
                Memory.ReleaseComObject(SAPForm);
            }
        }

       
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// There is no finally block here. On success the form is deliberately kept in tempForm and
        /// the document in tempUdo, so OnFormDataUpdateAfter can write to the same form after the
        /// save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo= UdoFactoryClass.CreateDocument(ObjectTypes.CTInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The update is vetoed, so the stored form is released and cleared here rather
                    // than later.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                    return;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception thrown before tempForm was assigned, since
                // every path clears the field to null.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        
        /// <summary>
        /// Writes the state of the document prepared before the update back into the form. The
        /// finally block then releases tempForm and clears it, so each update starts with empty
        /// fields.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) is repeated in the catch so the form is unfrozen on both paths.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // The save has already happened, so an error is only shown in the status bar
                // instead of vetoing through the bubble event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SAPForm = businessObjectInfo.CurrentForm;
            try
            {
                SAPForm.Freeze(true);
                IInspectorGroup temp = UdoFactoryClass.CreateDocument(ObjectTypes.CTInspectorGroup);
                ((UIUDOBean)temp).LoadFromForm(SAPForm, true);
                // Deletion is refused when the document reports it cannot be deleted. That message
                // carries no details from the document.
                if (!temp.CanDelete())
                {
                   this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                   return;
                }
               

            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                SAPForm.Freeze(false);
                Memory.ReleaseComObject(SAPForm);
            }
        }


        /// <summary>
        /// Rebuilds the document from the just-loaded form and lets LoadToFormAfterLoad fill in the
        /// form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SAPForm = businessObjectInfo.CurrentForm;
            try
            {
                SAPForm.Freeze(true);
                IInspectorGroup temp = UdoFactoryClass.CreateDocument(ObjectTypes.CTInspectorGroup);
                ((UIUDOBean)temp).LoadFromForm(SAPForm, true);
                ((UIUDOBean)temp).LoadToFormAfterLoad(SAPForm);
                // Form modes other than view mode are reset to OK mode after loading, while view
                // mode is left unchanged.
                if (SAPForm.Mode != BoFormMode.fm_VIEW_MODE)
                    SAPForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                SAPForm.Freeze(false);
                Memory.ReleaseComObject(SAPForm);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so events from any other form type
            // return false here.
            if (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp")
            {
                return true;
            }
            return false;
        }
    }
}
