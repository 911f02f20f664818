/*
 * Checks and refreshes print label definition forms around SAP Business One data events. Each
 * handler gets a new print label definition object from the factory and fills it from the form
 * with LoadFromForm. For add, update and delete, the object then checks the form. For load, it
 * writes itself back to the form. A failed check or an exception shows a status bar error, and
 * SetBubbleEvent(false) then stops the operation. Update is split across two events:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the Before call must run first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Diagnostics.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The form is frozen while it is read, then LoadToFormBeforeAdd checks it. A false result
        /// or any exception shows AddError with the reason and stops the add. The finally block
        /// unfreezes the form on every path, including after an error.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // A new object is built for each event, so nothing from an earlier event
                    // carries over into this check.
                    var udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition);
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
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
        /// <summary>
        /// Unlike add and delete, this does not freeze the form. It keeps the form and the filled
        /// object in fields so that OnFormDataUpdateAfter can use them after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    this.tempForm = businessObjectInfo.CurrentForm;
                    this.tempUdo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition);
                    (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm);
                    // A false result from LoadToFormBeforeUpdate stops the update, and the
                    // object's ErrorDescription is shown as the reason.
                    if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the update is saved. It reuses the object filled in OnFormDataUpdateBefore
        /// instead of reading the form again, so LoadToForm writes back the values captured before
        /// the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure while adding this one-character short number source is ignored.
                    // This lets later updates still reach the step below that sets its value when
                    // the source already exists.
                    this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                try
                {
                    (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                    // Freeze(false) is called in both the success and the catch branch, so the
                    // form is unfrozen whether or not LoadToForm succeeds.
                    this.tempForm.Freeze(false);
                }
                catch (Exception exc)
                {
                    this.tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                }
                try
                {
                    // The value is set to 1 only after the LoadToForm attempt has finished, and
                    // any failure here is swallowed.
                    this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// The object is filled from the form before CanDelete runs, so the decision to delete is
        /// based on the record as the form currently shows it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition);
                    (udo as UIUDOBean).LoadFromForm(form);
                    
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object reads the form and writes itself back. The form is then
        /// set to OK mode, so the form shows no pending changes after the load. Errors here only
        /// show a message and do not cancel anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly matches the string, using C# ordinal,
        /// case-sensitive equality.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These handlers run only for forms of type DORBEFEN_PrintLblDef.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
