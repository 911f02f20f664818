/*
 * Validates and refreshes the ingredient classification form around SAP Business One data events,
 * using an IIngredientClassification document that is built fresh from the form each time. The
 * add, update and delete before-handlers ask the document whether the action may go ahead. They
 * call SetBubbleEvent(false) to cancel it when the check returns false or throws, and show the
 * reason in the status bar. The update check is split across two events: OnFormDataUpdateBefore
 * stores the form and document in fields, and OnFormDataUpdateAfter reads them back to refill the
 * form. So the after-handler depends on the before-handler having run first for the same update.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.DB;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    using System;

    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// The same form type string is the one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClass")]
    class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler():base(){}
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes the form, and the
                // finally block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);

                IIngredientClassification tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(tempForm);
                
                // A false result means the document refuses the add, and ErrorDescription holds
                // the reason shown to the user.
                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    // Returning false through the bubble flag cancels the add, so the record is
                    // not saved.
                    SetBubbleEvent(false);
                }
                
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exc.Message });
                // The error is also passed to the shared exception handler, so it is recorded as
                // well as shown.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// These fields carry state from OnFormDataUpdateBefore to OnFormDataUpdateAfter and are
        /// overwritten on every update.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        IIngredientClassification tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its UID here instead of through CurrentForm, and unlike
                // the other handlers it is not frozen.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }


            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" data source is swallowed, so the reload
                // below still runs.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { 
            }
            try
            {
             // This uses the document captured before the update, and it writes its values back
             // into the same form.
             tempUdo.LoadToForm(tempForm);
             tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                // The form is unfrozen on both paths, and the event is not cancelled because the
                // update has already happened.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                
            }
            try
            {
                // The "Load" value is set only after the reload, and any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        { 
            
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientClassification tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(tempForm);
                
                // CanDelete decides whether the record may be removed, and on false the delete is
                // cancelled with the document's reason.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
                
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exc.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientClassification tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(tempForm);
                // The document is read from the newly loaded form and then written straight back,
                // so the form shows the values as the document presents them.
                tempUdo.LoadToForm(tempForm);
                // View mode is kept as it is, and any other mode is set to OK so the just-loaded
                // record does not appear edited.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                // Load errors are only reported, because an after-event has nothing to cancel.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type are routed to this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
