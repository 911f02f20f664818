/*
 * Wraps SAP Business One form data events for form type "DORBEFEN_CBMRep" around a costed bill of
 * materials document built by the factory. Update and delete are split into before and after
 * handlers. These share the form and document through the temporaryForm and temporaryUdo fields,
 * so each before handler must run ahead of its after handler, which finishes with that state and
 * releases the form. A before handler refuses the operation through SetBubbleEvent(false, message)
 * with a translated text. Load is handled in one step with local objects, and HandleEvent limits
 * all of this to that form type.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events.Info;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    partial class CostedBillOfMaterialsSavedReportDataEventHandler:ApplicationDataEvent
    {
        /// <summary>    
        /// Before actual database update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // When this handler succeeds, the form stays frozen and held in the field;
                // OnFormDataUpdateAfter unfreezes and releases it in its finally block.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                // A new document is built on every update, so no state carries over from an
                // earlier save; it reads its values from the form before the check below.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillsOfMaterials);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result cancels the save, and the document's ErrorDescription becomes
                // part of the message shown.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", (temporaryUdo as IUDOBean).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking also cancels the save, after the form is
                // unfrozen and released and the error is registered.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));

                return;
            }          
        }
        /// <summary>    
        /// After actual database update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //do refreshing after save
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // After the document is written back to the form, the form's "Load" user data
                // source is set to "1".
                try
                {
                    DataSource dataSource = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);                    
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    // Reached when looking up or setting the existing "Load" source throws, for
                    // example when the form has none; it is then added as a short number of length
                    // 5 and set to "1".
                    DataSource dataSource = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors after the save are only registered and shown on the status bar; nothing
                // is cancelled here.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);

                return;
            }
            finally
            {
                // Runs after success and failure alike, ending the freeze and releasing the form
                // reference taken in OnFormDataUpdateBefore.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>    
        /// Before actual database delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // As with update, the form and document go to the shared fields so that
            // OnFormDataDeleteAfter can call AfterDelete on this same document.
            temporaryForm               = businessObjectInfo.CurrentForm;
            temporaryUdo                = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillsOfMaterials);
            // Records whether the delete was refused, so the finally block knows whether to
            // release the form now or leave it to the after handler.
            bool deleteCancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete decides from the values just read from the form; false cancels the
                // delete with a translated message.
                if (!(temporaryUdo as IUDOBean).CanDelete())
                {
                    deleteCancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                deleteCancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
                return;
            }
            finally
            {
                // The form is unfrozen straight away; it is released here when the delete is
                // cancelled, otherwise in OnFormDataDeleteAfter.
                temporaryForm.Freeze(false);
                if (deleteCancelled)
                {
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
        }

        /// <summary>    
        /// After actual database delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete receives ActionSuccess, so it is called whether the delete succeeded or
            // failed.
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
                return;
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore; here the reference kept
                // in the shared field is released.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>    
        /// After actual database load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load works with a local form and document instead of the shared fields, and the form
            // is released in this method's own finally block.
            Form form                   = businessObjectInfo.CurrentForm;
            try
            {
                // The document is filled from the freshly loaded form and then writes its
                // after-load values back to that same form.
                CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials.ICostedBillOfMaterials costedBillOfMaterials = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillsOfMaterials);
                (costedBillOfMaterials as UIUDOBean).LoadFromForm(form);
                (costedBillOfMaterials as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx matches this string exactly are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
