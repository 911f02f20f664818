/*
 * Handles SAP Business One data events for the form type DORBEFEN_PrintLblDef and checks each add,
 * update and delete through an IPrintLabelDefinition object built by UdoFactoryClass. Each handler
 * creates the object, fills it from the form with LoadFromForm, then runs a check:
 * LoadToFormBeforeAdd, LoadToFormBeforeUpdate or CanDelete. If the check returns false or an
 * exception is thrown, the handler shows a status bar error and calls SetBubbleEvent(false).
 * Updates share the class fields tempForm and tempUdo, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having set them earlier.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.Presentation.Events.Data;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
         
       /// <summary>
       /// Runs before SAP commits an add. The locals tempUdo and TempForm are used here, and the
       /// local tempUdo hides the shared field, so this path leaves the update state untouched.
       /// </summary>
       public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form TempForm;
            IPrintLabelDefinition tempUdo;
            
            try
            {
                TempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads and writes its
                    // items. The finally block unfreezes it whether the check passes, fails or
                    // throws.
                    TempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPLF_PrintLabelDefinition_UDO) as IPrintLabelDefinition;


                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TempForm);
                    // A false result means validation failed, and ErrorDescription holds the
                    // reason shown to the user.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Clearing the bubble flag cancels the add in SAP, so nothing is saved.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    TempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions from reading CurrentForm or from the final unfreeze reach this
                // point. A bare throw keeps the original stack trace.
                throw;
            }
        }

         /// <summary>
         /// Nothing needs to happen after a successful add.
         /// </summary>
         public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // This writes the shared fields rather than locals, so OnFormDataUpdateAfter can
                // reload the same form with the same object once SAP has saved.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPLF_PrintLabelDefinition_UDO) as IPrintLabelDefinition;


                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update below, and OnFormDataUpdateAfter then does not
                // follow for this save.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs after SAP has stored the update and relies on tempForm and tempUdo from the
        /// matching before-update call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    // Adding a user data source throws if "Load" already exists, so the empty
                    // catch lets this run on every update after the first.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success and error paths, because there is
                    // no finally block here.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",ex.Message);
                }
                try
                {
                    // The "Load" flag is set to "1" after the reload. A failure here is ignored
                    // and does not affect the update that has already been saved.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The delete is allowed only when CanDelete returns true for the values currently on the
        /// form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form TempForm;

                IPrintLabelDefinition tempUdo;
            
            try
            {
                TempForm = businessObjectInfo.CurrentForm;
                try
                {
                    TempForm.Freeze(true);

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPLF_PrintLabelDefinition_UDO) as IPrintLabelDefinition;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TempForm);

                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        // Cancels the delete so the record stays in the database.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    TempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

         /// <summary>
         /// After SAP loads a record, the object reads the form and writes its values back, and the
         /// form is refreshed while frozen.
         /// </summary>
         public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form TempForm;
            
            try
            {
                TempForm = businessObjectInfo.CurrentForm;
                try
                {
                    TempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPLF_PrintLabelDefinition_UDO) as IPrintLabelDefinition;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TempForm);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TempForm);
                    // Writing values back would normally leave the form looking edited, so the
                    // mode is reset to OK to show no pending changes.
                    TempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown to the user. The loaded record stays on the form
                    // without the object's changes.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    TempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only on an exact, case-sensitive match of FormTypeEx, so the handlers above
        /// run only for that form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            // Only events from the DORBEFEN_PrintLblDef form type are handled here. All other forms
            // are left to other handlers.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
