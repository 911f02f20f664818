/*
 * Handles data events of the inspector NCMR form. On each event it builds an InspectorNcmr
 * document from the form, lets the document validate or refresh the form, and cancels the action
 * through SetBubbleEvent when a check fails or throws. An update spans two events:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads both and then releases the form, so the two must run in that order
 * for the same form. Adding and deleting clear seven user data sources, and COM objects taken from
 * the form are released in finally blocks.
 */
using System;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent(InspectorNcmrUdo.UDO_FORM_TYPE)]
    partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler()
            : base()
        {
        }

		/// <summary>
		/// Runs before an add. LoadFromForm copies the form's current values into a new document,
		/// and LoadToFormBeforeAdd returns whether the add may go on; false cancels the add and
		/// shows the document's ErrorDescription.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from repainting while the document writes to it, and
                    // the finally block unfreezes it even when loading throws.
                    form.Freeze(true);
                    IInspectorNcmr document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorNcmr);
                    (document as UIUDOBean).LoadFromForm(form, true);
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
							document.ErrorDescription));
                }
                catch (Exception e)
                {
					// An exception also cancels the add, so a check that fails part way never lets
					// the record through.
					SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",e.Message));
                    ExceptionHandler.RegisterError(e.Message, showMessageBox: true, ex: e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so errors from reading CurrentForm or from the
                // finally block reach the caller unchanged.
                throw;
            }
		}

        /// <summary>
        /// Runs after a successful add and clears seven user data sources, which are not part of
        /// the saved record, so their values do not stay on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
					// Item throws if an id is missing. The first failure skips the remaining
					// clears and shows an error in the status bar without cancelling, because the
					// add has already happened.
					userDataSources.Item("InEmpFrDs").ValueEx = "";

					userDataSources.Item("InEmpScDs").ValueEx = "";

					userDataSources.Item("InEmpLsDs").ValueEx = "";

					userDataSources.Item("InGrCodDs").ValueEx = "";

					userDataSources.Item("InGrNamDs").ValueEx = "";

					userDataSources.Item("InGrRmkDs").ValueEx = "";

					userDataSources.Item("InWhsCdDs").ValueEx = "";
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, showMessageBox: true, ex: e);
                }
                finally
                {
                    // Objects are released in the reverse order they were taken from the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {

                throw;
            }
		}

		/// <summary>
		/// Unlike the add handler, this keeps the form and document in fields so that
		/// OnFormDataUpdateAfter can reuse them. On a veto or an exception, tempForm is released
		/// and set to null, but tempUdo stays set.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // For example, if LoadToFormBeforeUpdate returns false, the update is
                    // cancelled and the translated UpdateError message carries the document's
                    // ErrorDescription.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, showMessageBox: true, ex: e);
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
		}

        /// <summary>
        /// Writes the state held in tempUdo back into tempForm once the update is done, which
        /// depends on OnFormDataUpdateBefore having filled both fields for this form.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showMessageBox: true, ex: e);
            }
            finally
            {
                // Runs on every path, so each update obtains its own form reference in the before
                // event.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
		}

		/// <summary>
		/// Cancels the delete when CanDelete returns false. Otherwise it clears the same seven user
		/// data sources that the add handler clears and lets the delete go on.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectorNcmr document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorNcmr);
                    (document as UIUDOBean).LoadFromForm(form, true);
                    if (!document.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else
                    {
						var dataSources = form.DataSources;
						var userDataSources = dataSources.UserDataSources;
						try
						{

							userDataSources.Item("InEmpFrDs").ValueEx = "";

							userDataSources.Item("InEmpScDs").ValueEx = "";

							userDataSources.Item("InEmpLsDs").ValueEx = "";

							userDataSources.Item("InGrCodDs").ValueEx = "";

							userDataSources.Item("InGrNamDs").ValueEx = "";

							userDataSources.Item("InGrRmkDs").ValueEx = "";

							userDataSources.Item("InWhsCdDs").ValueEx = "";
						}
						catch { }
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
						}
					}
                }
                catch (Exception e)
                {
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, showMessageBox: true, ex: e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
		}

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad lets the document write its values back onto
        /// the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectorNcmr document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorNcmr);
                    (document as UIUDOBean).LoadFromForm(form, true);
                    (document as UIUDOBean).LoadToFormAfterLoad(form);
                    // Switching to OK mode marks the loaded record as unchanged after the document
                    // has written to the form; a form in view mode keeps that mode.
                    if(form.Mode!= BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors appear only in the status bar and the message box, with no
                    // bubble veto.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, showMessageBox: true, ex: e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
		}

		/// <summary>
		/// Routes to this handler only those events whose FormTypeEx equals the UDO form type and
		/// returns false for every other form.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == InspectorNcmrUdo.UDO_FORM_TYPE;
		}
	}

}
