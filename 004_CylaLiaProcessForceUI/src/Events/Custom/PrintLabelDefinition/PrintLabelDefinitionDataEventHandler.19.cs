/*
 * Reacts to SAP Business One form data events for the print label definition form, and only
 * handles events whose form type is DORBEFEN_PrintLblDef. Before an add, update or delete, each
 * handler creates a print label definition document from the factory and fills it from the form.
 * If the document's check fails or throws, the handler shows an error and calls
 * SetBubbleEvent(false) to cancel the operation. The update pair shares state:
 * OnFormDataUpdateBefore keeps the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter writes that document back to the form, so the before handler must run
 * first. After a load, the document is read from the form, written back, and the form is put in OK
 * mode.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.QueryCategories;
using CylaLia.ProcessForce.LN.LnObjects;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Documents.PrintLabelDefinitions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [Log]
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Validates a new record before SAP adds it; disabling the bubble event cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form redrawing while the document reads and writes its
                    // items, and the finally block unfreezes it even when an exception occurs.
                    tempForm.Freeze(true);

                    IPrintLabelDefinition tempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.otPrintLabelDefinition) as IPrintLabelDefinition;

                    (tempUDO as UIUDOBean).LoadFromForm(tempForm);

                    // LoadToFormBeforeAdd returns false when the document rejects the data, and
                    // its ErrorDescription is then shown under the add error message key.
                    if (!(tempUDO as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    { 
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUDO.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during validation is reported in the same way and also cancels
                    // the add instead of propagating.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {              
            try
            {
                // These are fields rather than locals so that OnFormDataUpdateAfter can reuse this
                // form and document once SAP finishes the update.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otPrintLabelDefinition) as IPrintLabelDefinition;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result shows the document's ErrorDescription and cancels the update;
                // unlike the add and delete handlers, this one does not freeze the form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding the "Load" user data source throws if the form already has one, so
                    // the exception is swallowed and the existing source is used further down.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception exL) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen whether the reload succeeds or fails, and a reload
                    // failure is only reported because the update has already happened.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
                try
                {
                    // The flag is set only after the reload attempt, and any error while setting
                    // it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception exL) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    tempForm.Freeze(true);

                    IPrintLabelDefinition tempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.otPrintLabelDefinition) as IPrintLabelDefinition;

                    (tempUDO as UIUDOBean).LoadFromForm(tempForm);

                    // CanDelete decides whether the definition may be removed, and a false result
                    // cancels the delete with the document's error description.
                    if (!tempUDO.CanDelete())
                    {                        
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUDO.ErrorDescription);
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
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    tempForm.Freeze(true);
                    IPrintLabelDefinition tempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.otPrintLabelDefinition) as IPrintLabelDefinition;
                    (tempUDO as UIUDOBean).LoadFromForm(tempForm);
                    (tempUDO as UIUDOBean).LoadToForm(tempForm);
                    // Writing the document back changes item values, so the form is then set to OK
                    // mode so that it shows as unchanged after a load.
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only shown, because there is no operation left to cancel
                    // once the data has loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events from any other form type return false here and do not reach the handlers
                // above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
