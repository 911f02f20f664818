/*
 * Runs the add, update, delete and load data events of the DORBEFEN_Substitute form against a
 * Substitute document built from the form's contents. Each Before handler creates a new document,
 * loads it from the form and validates it. If validation fails or an exception is thrown, it calls
 * SetBubbleEvent(false, message) to cancel the action with a translated error. Each After handler
 * then calls AfterAdd, AfterUpdate or AfterDelete with the action's ActionSuccess flag on the
 * document kept in the shared temporaryUdo field, so a Before handler must run before its After
 * counterpart. Update and delete also keep the form in the temporaryForm field, and the After
 * handler unfreezes and releases it.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [ EnableEvent("DORBEFEN_Substitute")]
    [ Log]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
       /// <summary>
       /// The document is kept in temporaryUdo so that OnFormDataAddAfter calls AfterAdd on the
       /// same instance that was validated here. When LoadToFormBeforeAdd returns false, the add is
       /// cancelled and the message shows the document's ErrorDescription.
       /// </summary>
       public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
              tempForm.Freeze(true);
              temporaryUdo = UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute);
              (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
              if (!(temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                  SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", new object[] { (temporaryUdo as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription }));
            }
            catch (System.Exception ex)
            {
                // An exception cancels the add just as a failed validation does, and the exception
                // message goes into the text.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", new object[] { ex.Message }));
            }
            finally
            {
              // The finally block runs on success, failure and exception alike. The form is
              // unfrozen and released here because OnFormDataAddAfter gets its own reference from
              // businessObjectInfo.
              tempForm.Freeze(false);
              CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        
        /// <summary>
        /// The add has already happened by this point, so errors can only be logged and shown on
        /// the status bar; they cannot cancel anything. The ItemName reset is wrapped separately so
        /// that a failure there cannot hide or follow from a failure in AfterAdd.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                  (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                  CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                  CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", new object[] { ex.Message });
                }

                try
                {
                  var sources = tempForm.DataSources;
                  var us = sources.UserDataSources;
                  var item = us.Item("ItemName");
                  try
                  {
                    // Clears the ItemName user data source after the add. Any exception from this
                    // block, such as when the data source is missing, is swallowed by the empty
                    // catch.
                    item.ValueEx = "";
                  }
                  finally
                  {
                    // COM references are released in the reverse order they were obtained: item,
                    // then the collection, then DataSources.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sources);
                  }
                }
                catch
                {
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        
        /// <summary>
        /// On success the form stays frozen and stays in temporaryForm. OnFormDataUpdateAfter later
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                     temporaryForm = businessObjectInfo.CurrentForm;
                     temporaryForm.Freeze(true);
                     temporaryUdo = UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute);
                      (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);

                      // BOM configuration data is moved from the form into the document after
                      // LoadFromForm and before validation, so LoadToFormBeforeUpdate sees it.
                      SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                      if (!(temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                      {
                        // The update is cancelled here, so the form is unfrozen at once rather
                        // than left frozen.
                        temporaryForm.Freeze(false);
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", new object[] { (temporaryUdo as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription }));
                      }
                }
                catch (System.Exception ex)
                {
                     // If the exception came from reading CurrentForm, temporaryForm may still
                     // hold the value from an earlier event, and that is the form unfrozen here.
                     temporaryForm.Freeze(false);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", new object[] { ex.Message }));
                }
        }
        
        /// <summary>
        /// Uses the temporaryUdo and temporaryForm that OnFormDataUpdateBefore set. After
        /// AfterUpdate, LoadToForm writes the document's state back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                    (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(temporaryForm);

                    try
                    {
                        var sources = temporaryForm.DataSources;
                        var us = sources.UserDataSources;
                        // Sets the Load user data source to "2". If reading or writing it throws,
                        // for example because the form has no such data source, the catch branch
                        // adds it instead.
                        var item = us.Item("Load");
                        try
                        {
                            item.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sources);
                        }
                    }
                    catch
                    {
                        var sources = temporaryForm.DataSources;
                        var us = sources.UserDataSources;
                        try
                        {
                            // Creates Load as a short number of size 5 and sets it to "2". An
                            // exception here is not caught by this block and reaches the outer
                            // catch, which logs it and shows it on the status bar.
                            var item = us.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                item.ValueEx = "2";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sources);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", new object[] { ex.Message });
                }
                finally
                {
                     // Unfreezes and releases the form that OnFormDataUpdateBefore froze, on every
                     // path through this method.
                     temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            
        }
        
        /// <summary>
        /// temporaryForm and temporaryUdo are assigned before the try block, so an exception from
        /// CurrentForm or CreateDocument is not handled here. LoadFromForm is called without the
        /// second argument that the add and update handlers pass.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute);
                try
                {
                   temporaryForm.Freeze(true);
                      (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                      // When CanDelete returns false, the delete is cancelled with a fixed
                      // translated message and the BOM configurations are left in place.
                      if (!temporaryUdo.CanDelete())
                          SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                      else
                      {
                        try
                        {
                            // Clearing BOM configurations is best effort: any exception is
                            // swallowed, so it never cancels the delete.
                            SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                        }
                        catch
                        { 
                        }
                      }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", new object[] { ex.Message }));
                }
                finally
                {
                    // The form is unfrozen but not released, because OnFormDataDeleteAfter still
                    // uses temporaryForm and releases it.
                    temporaryForm.Freeze(false);
                }
            
        }
        
        /// <summary>
        /// Calls AfterDelete on the document validated in OnFormDataDeleteBefore. Errors are only
        /// logged and shown on the status bar.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                    (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", new object[] { ex.Message });
                }
                finally
                {
                    // Freeze(false) runs again even though the Before handler already unfroze the
                    // form. The release ends the reference taken in OnFormDataDeleteBefore.
                    temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            
        }


       
        /// <summary>
        /// Uses a local document, not temporaryUdo, so it does not disturb state shared by the
        /// other handlers. The document is loaded from the freshly loaded form, its after-load data
        /// is written back, and then the BOM configurations are cleared.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                ISubstitute udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Substitute);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                SubstituteDataManager.ClearBomConfigurations(form);

            }
            catch (System.Exception ex)
            {
                // Nothing is left to cancel after a load, so the error is registered and displayed
                // and not passed to SetBubbleEvent.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_Substitute form type is handled. This matches the EnableEvent
            // attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
