/*
 * Handles the data events of print label definition forms by routing each add, update, delete and
 * load through an IPrintLabelDefinition object made by UdoFactoryClass and read from the form with
 * LoadFromForm. The "before" handlers cancel the action with SetBubbleEvent(false) and show a
 * status bar error when validation returns false or throws. Update is split across two calls:
 * OnFormDataUpdateBefore stores the form and object in class-level tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base()
        { }

        /// <summary>
        /// Rebuilds the object from the form, then lets LoadToFormBeforeAdd check or prepare it. A
        /// false result or an exception cancels the add. The finally block unfreezes the form on
        /// every path, including failures.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IPrintLabelDefinition tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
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
        /// Assigns the class-level tempForm and tempUdo rather than locals, so the same object is
        /// still available in OnFormDataUpdateAfter. A false result from LoadToFormBeforeUpdate or
        /// an exception cancels the update. Unlike the add and delete handlers, this one does not
        /// freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses the form and object kept by OnFormDataUpdateBefore, so it depends on that handler
        /// having run first for the same update. Errors here are only shown, because the update has
        /// already happened and cannot be cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws if a "Load" data source already exists on the form. The empty
                    // catch lets the second and later updates carry on to the reload.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
                try
                {
                    // Sets "Load" to "1" only after the reload has been attempted. Any error from
                    // this step is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers see the original exception and stack trace.
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false or throws. The return statements end the
        /// handler, while the finally block still unfreezes the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IPrintLabelDefinition tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    this.SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded record into a new object and writes it back through LoadToForm, so the
        /// form shows the object's view of the data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IPrintLabelDefinition tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Puts the form in OK mode after the reload, so the record is not left marked
                    // as changed. A load error is only shown, and the mode is not set in that
                    // case.
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive string comparison, so any other FormTypeEx returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool isValid;
            // Only forms of type "DORBEFEN_PrintLblDef" get these handlers.
            isValid = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            return isValid;
        }
    }
}
