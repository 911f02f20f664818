/*
 * Checks and refreshes the DORBEFEN_DefectGrp form around add, update, delete and load. Each
 * handler builds a defect group bean from the factory, fills it from the form, and lets the bean
 * check or rewrite the form. A refused check cancels the action through SetBubbleEvent with a
 * translated message. The add, delete and load handlers freeze the form while working and release
 * the COM form afterwards. An update spans two calls: OnFormDataUpdateBefore keeps the form and
 * bean in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back, so the before call must
 * run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Application;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Items.ProcessAllocationCharacteristics;
using CylaLia.ProcessForce.API.MasterFiles;
using CylaLia.ProcessForce.API.PickMatrix;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Data;
using CylaLia.Core.DI.Data.SBOExtension;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;



namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {


        public DefectGroupDataEventHandler()
            : base()
        {
        }


		/// <summary>
		/// Rebuilds the bean from the form and lets LoadToFormBeforeAdd approve the add; a false
		/// result cancels it, and the message carries the bean's ErrorDescription.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;		
				
				// The inner try makes sure the form is unfrozen and released even when loading
				// fails; the outer catch only sees failures in reading CurrentForm.
				try
				{
					form.Freeze(true);
					// The factory result is used both as IDefectGroup, for ErrorDescription, and
					// as UIUDOBean, for the form transfers.
					var dataObject = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityControl_DefectGroup) as IDefectGroup;
					(dataObject as UIUDOBean).LoadFromForm(form);


					if (!(dataObject as UIUDOBean).LoadToFormBeforeAdd(form))
					{
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", dataObject.ErrorDescription));
					}
				}
				catch (Exception ex)
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}

			}
			catch (Exception ex)
			{
				SetBubbleEvent(false);
				ExceptionHandler.RegisterError(ex.ToString());
			}
		}
        
        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
				// These are fields, not locals, because OnFormDataUpdateAfter writes tempUdo back
				// into tempForm. The form is released here only when the update is refused or
				// throws; otherwise the after handler releases it.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityControl_DefectGroup) as IDefectGroup;

				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
					Memory.ReleaseComObject(tempForm);
				}
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Pushes the bean prepared before the update back onto the same form, then releases that
        /// form whether or not the push succeeds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// Unfreezes on both the success and the error path; the finally block only
				// releases the form.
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
                Memory.ReleaseComObject(tempForm);
            }
        }

        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					var dataObject = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityControl_DefectGroup) as IDefectGroup;
					var udoBean = dataObject as UIUDOBean;
					udoBean.LoadFromForm(form);

					// CanDelete decides, from the data read off the form, whether deletion may go
					// ahead. A refusal cancels the delete with a fixed message that carries no
					// detail.
					if (!(dataObject.CanDelete()))
						SetBubbleEvent(false ,Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
				catch (Exception ex)
				{
					SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
			}
			catch (Exception ex)
			{
				// The local form may never have been obtained on this path, so the form is
				// unfrozen through CurrentForm again.
				businessObjectInfo.CurrentForm.Freeze(false);
				SetBubbleEvent(false);
				ExceptionHandler.RegisterError(ex.ToString());
			}
		}
        
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					var dataObject = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityControl_DefectGroup) as IDefectGroup;
					(dataObject as UIUDOBean).LoadFromForm(form);
					
					(dataObject as UIUDOBean).LoadToFormAfterLoad(form);
					// Every successful load ends with the form in OK mode, unless it is in view
					// mode, which is left as it is.
					if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
						form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
				catch (Exception ex)
				{
					// A load error is only shown in the status bar and logged; unlike the other
					// handlers, this inner path does not cancel the event.
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
			}
			catch (Exception ex)
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                SetBubbleEvent(false);
                ExceptionHandler.RegisterError(ex.Message);
            }
        }
		
		/// <summary>
		/// Claims the event only for the DORBEFEN_DefectGrp form type. If reading FormTypeEx
		/// throws, the event is cancelled and logged, and true is still returned.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}

			return true;
		}
	}
}
