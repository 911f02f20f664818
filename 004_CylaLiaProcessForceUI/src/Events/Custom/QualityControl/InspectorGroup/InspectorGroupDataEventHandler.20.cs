/*
 * Checks and refreshes the inspector group form around SAP Business One data events. Each handler
 * gets an IInspectorGroup from UdoFactoryClass, fills it from the current form with LoadFromForm,
 * and then lets it validate or write values back. In the Before events, a failed check or an
 * exception cancels the action through SetBubbleEvent with a translated message. Update is split
 * across two events that share the tempForm and tempUdo fields: UpdateBefore sets them and
 * UpdateAfter reads them and clears tempForm, so the Before call must come first for the same
 * form. HandleEvent limits the handler to forms of type "DORBEFEN_InspectorGrp".
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interface;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.API.Objects;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
	/// <summary>
	/// The same form type string is compared in HandleEvent, so renaming it means changing both
	/// places.
	/// </summary>
	[EnableEvent("DORBEFEN_InspectorGrp")]
	internal class InspectorGroupDataEventHandler : ApplicationDataEvent
	{
		public InspectorGroupDataEventHandler() : base()
		{
			
        }

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
            Form businessForm = businessObjectInfo.CurrentForm;
            // Freezing stops redraw while the object reads and writes fields, and the finally
            // block unfreezes the form on every path.
            businessForm.Freeze(true);

            try
            {
                IInspectorGroup udo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(businessForm, true);


                // When LoadToFormBeforeAdd returns false, ErrorDescription supplies the reason
                // that goes into the translated message, and cancelling the bubble stops the add.
                if (!((UIUDOBean) (udo)).LoadToFormBeforeAdd(businessForm))
                {
                     SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            } catch (Exception ex)
            {
                // Any exception also cancels the add, so a failure while loading or checking never
                // lets the record be added.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex); 
                
            } finally
            {
                businessForm.Freeze(false);
                // The form is unfrozen before the COM reference is released, because Freeze needs
                // the reference to still be live.
                Memory.ReleaseComObject(businessForm);
            }
		}



		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}



		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
            // The form is kept in a field and is not released on success, because
            // OnFormDataUpdateAfter still needs it; unlike add, it is not frozen here.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
               tempUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
               ((UIUDOBean) (tempUdo)).LoadFromForm(tempForm, true);

                if (!((UIUDOBean) (tempUdo)).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // When the check fails, the form is released and the field cleared, because
                    // the update is cancelled.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            } catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
		}

        /// <summary>
        /// Uses the form and object stored by OnFormDataUpdateBefore to write values back after the
        /// save, then releases the form and sets tempForm to null.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
            try
            {
                ((UIUDOBean)(tempUdo)).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The unfreeze is repeated here so the form is unfrozen whether or not LoadToForm
                // throws.
                tempForm.Freeze(false);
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
            Form businessForm = businessObjectInfo.CurrentForm;
            businessForm.Freeze(true);

            try
            {
                IInspectorGroup udo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);

                ((UIUDOBean)udo).LoadFromForm(businessForm, true);

                // The cancel message from CanDelete takes no reason argument, unlike the exception
                // path below.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            } catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                
            } finally
            {
                businessForm.Freeze(false);
                Memory.ReleaseComObject(businessForm);
            }
		}



		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
            Form businessForm = businessObjectInfo.CurrentForm;
            businessForm.Freeze(true);

            try
            {
                IInspectorGroup udo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(businessForm, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(businessForm);
                // After the refresh, forms not in view mode are set to OK mode, so a loaded record
                // starts without pending changes; view mode is left as it is.
                if (businessForm.Mode != BoFormMode.fm_VIEW_MODE)
                    businessForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // The load has already happened, so errors are only shown on the status bar and
                // registered; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessForm.Freeze(false);
                Memory.ReleaseComObject(businessForm);
            }
		}



		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The string == is an exact, case-sensitive comparison, so any other form type is
			// ignored.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
		}
	}
}
