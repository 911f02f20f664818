/*
 * Handles add, update, delete and load data events on the reason group form. Each handler builds a
 * new IReasonGroup from the factory, fills it from the form and calls the check or write-back
 * method for that stage. In the before handlers, a failure cancels the action with a translated
 * message through SetBubbleEvent(false, ...). In the after handlers, a failure is shown on the
 * status bar instead. An update spans two calls that share tempForm and tempUdo:
 * OnFormDataUpdateBefore must run first to set them, and OnFormDataUpdateAfter uses them and then
 * clears them.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using CylaLia.ProcessForce.API.Constants;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    class ReasonGroupDataEventHandler
        : ApplicationDataEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReasonGroupDataEventHandler"/> class.
        /// </summary>
        public ReasonGroupDataEventHandler()
        {
         }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form thisForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while LoadToFormBeforeAdd may rewrite its values, and the
                // finally block always unfreezes it.
                thisForm.Freeze(true);
                IReasonGroup instance = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                instance.LoadFromForm(thisForm, true);
                // A false result cancels the add and reports the object's ErrorDescription inside
                // the translated add-error message.
                if (!instance.LoadToFormBeforeAdd(thisForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", instance.ErrorDescription ));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // The add is cancelled first, then the exception is registered, so a failure never
                // lets the add go ahead.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                thisForm.Freeze(false);
                // The form reference is released whether the add passed, was refused or threw.
                Memory.ReleaseComObject(thisForm);
            }
        }




         public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
         {
         }

        /// <summary>
        /// Holds the form and object between the before-update and after-update events, so that the
        /// after handler writes back the same object that passed the check.
        /// </summary>
        private Form tempForm;
        private IReasonGroup tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                tempUdo.LoadFromForm(tempForm, true);
                // When the check fails, the update is cancelled and tempForm is released and
                // cleared here, because no after event is expected to follow.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes tempUdo, loaded in OnFormDataUpdateBefore, back to the form once the
                // update has been saved.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
             }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                // Releases and clears the shared form whether the write-back succeeded or failed.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

         public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
         {
             Form thisForm = businessObjectInfo.CurrentForm;
             try
             {
                 thisForm.Freeze(true);

                 IReasonGroup instance = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                 instance.LoadFromForm(thisForm, true);

                 
                   // When CanDelete returns false, the delete is cancelled with a translated
                   // message that takes no detail argument.
                   if (!instance.CanDelete())
                    {
                       SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
             }
             catch (Exception ex)
             {
                 SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                 ExceptionHandler.RegisterError(ex.Message, true, ex);
             }
             finally
             {
                 thisForm.Freeze(false);
                 Memory.ReleaseComObject(thisForm);
             }
         }

         public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
         {
             Form thisForm = businessObjectInfo.CurrentForm;
             try
             {
                 thisForm.Freeze(true);

                 IReasonGroup instance = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                 instance.LoadFromForm(thisForm, true);
                 // After the record is loaded, the object is filled from the form and written back
                 // through LoadToFormAfterLoad.
                 instance.LoadToFormAfterLoad(thisForm);
                 // A form in view mode keeps that mode. Any other mode is set to OK so that the
                 // values just written do not leave the record marked as changed.
                 if (thisForm.Mode != BoFormMode.fm_VIEW_MODE)
                 {
                     thisForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                 }
             }
             catch (Exception ex)
             {
                 StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                 ExceptionHandler.RegisterError(ex.Message, true, ex);
             }
             finally
             {
                 thisForm.Freeze(false);
                 Memory.ReleaseComObject(thisForm);
             }
         }

         public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
         {
             // Limits these handlers to forms whose FormTypeEx is exactly "DORBEFEN_ReasonGrp".
             return (businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp" );
         }


    }
}
