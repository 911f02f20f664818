/*
 * Handles the SAP Business One data events for the Supplier Score Card form, and HandleEvent picks
 * out the form by its type string. Before add, update and delete, it builds a score card document
 * from the form's values and lets the document check them; a failed check cancels the event
 * through SetBubbleEvent with a translated message. After add, update and load, it runs the
 * summary and details queries on the form. The update handlers share tempForm and tempUdo: the
 * before-handler fills them, and the after-handler writes the document back to the form and then
 * releases tempForm. The add-before, delete-before, update-after and load-after handlers freeze
 * the form while they work, then unfreeze it and release the COM form in finally.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.PostSharp.Aspects.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler()
        {
           
        }

        /// <summary>
        /// Reads the form into a new score card document and asks it to prepare the form for the
        /// add. A false result or any exception cancels the add, and the user sees the translated
        /// add error.
        /// </summary>
        [EnterMethod]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try 
	            {	        
                    form.Freeze(true);
                    ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                        // Returning here still runs the finally block, so the form is unfrozen and
                        // released on this path too.
                        return;
                    }
	            }
	            catch (Exception ex)
	            {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    // The error is logged and not rethrown, so a failure stops the add but does
                    // not leave the event handler with an exception.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
	            }
	            finally
	            {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
	            }
           
                    
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the add, the handler only refreshes the summary and details queries and does not
        /// freeze the form.
        /// </summary>
        [EnterMethod]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [EnterMethod]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is stored and not released here, because OnFormDataUpdateAfter still
                // uses it through tempForm.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When LoadToFormBeforeUpdate returns false, the update is cancelled and the
                // message carries the document's own error description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }


        }

        /// <summary>
        /// Writes the document prepared before the update back to tempForm and refreshes the
        /// queries. When the save succeeded, it also sets the form to OK mode and marks the "Load"
        /// user data source.
        /// </summary>
        [EnterMethod]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try 
	            {	        
                     (tempUdo as UIUDOBean).LoadToForm(tempForm);
                     SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
                }
                catch(Exception ex)
                {
                    // A failure is shown on the status bar and logged, and the code goes on to the
                    // mode handling below instead of returning.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                var form = businessObjectInfo.CurrentForm;              
                try
                {
                    form.Freeze(true);
                    // Only a successful update changes the form mode and the "Load" value.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            form.DataSources.UserDataSources.Item("Load").Value = "4";
                        }
                        catch (Exception ex)
                        {
                            // The Item lookup throws when the "Load" data source is missing, so it
                            // is created here with size 5 and then given its value.
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "4";
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                    // tempForm is set to null after it is released, so a later update-after with
                    // no new update-before does not release it a second time.
                    if (tempForm != null)
                    {
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [EnterMethod]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    
                    // When CanDelete returns false, the delete is cancelled with a fixed message
                    // that has no detail argument.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                        return;
                    }

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [EnterMethod]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The document is created before the inner try, so if creation throws, the form
                // has not been frozen and the outer catch rethrows.
                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard);
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                    // A form opened read-only stays in view mode, and any other mode is reset to
                    // OK so the freshly loaded record is not shown as changed.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is only shown and logged, because the data has already loaded
                    // and this after event cannot cancel it.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [EnterMethod]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handlers in this class run only for forms whose FormTypeEx matches this
                // exact string.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
