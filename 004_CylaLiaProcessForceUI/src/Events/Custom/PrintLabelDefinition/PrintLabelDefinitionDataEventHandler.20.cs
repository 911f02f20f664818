/*
 * Keeps a print label definition form in step with its document object across SAP Business One
 * data events. Each handler asks the factory for a DORBEFEN_PrintLblDef document, fills it from
 * the form, and then runs a check before add, update or delete, or writes the data back to the
 * form after a load. Updates are split across two calls: OnFormDataUpdateBefore stores the form
 * and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it relies on the
 * Before call having run first. Errors are shown on the status bar, and in the Before handlers
 * SetBubbleEvent(false) is also called. HandleEvent limits all of this to the matching form type.
 */
using CylaLia.Core.DependencyInjection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a record is added. The document is filled from the form, and
        /// LoadToFormBeforeAdd must return true. If it returns false, the document's
        /// ErrorDescription is shown and SetBubbleEvent(false) is called. An exception takes the
        /// same path, using its message instead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its fields. The finally block unfreezes it even when the check fails or
                    // throws.
                    SAPForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_PrintLblDef) as IPrintLabelDefinition;
                    (udo as UIUDOBean).LoadFromForm(SAPForm);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(SAPForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exc)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // A bare throw rethrows with the original stack trace. The inner catch already
                // handles failures in the body, so this only sees errors from reading CurrentForm
                // or from the final unfreeze.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept on the instance so that OnFormDataUpdateAfter can
                // write the same document back into the same form once the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_PrintLblDef) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reuses tempForm and tempUdo set by OnFormDataUpdateBefore. Errors while writing the
        /// document back are shown but not rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding a user data source whose UID already exists throws. The empty catch
                    // lets later updates on the same form continue and reuse the existing "Load"
                    // source.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called in both the success and the error branch, so the
                    // form ends up unfrozen either way.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
                try
                {
                    // "Load" is set to "1" only after the document has been written back to the
                    // form. Any failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    SAPForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_PrintLblDef) as IPrintLabelDefinition;
                    (udo as UIUDOBean).LoadFromForm(SAPForm);
                    // Deletion goes ahead only when CanDelete returns true. Otherwise the
                    // document's ErrorDescription is shown and the event is not bubbled.
                    if (!udo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exc)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and writes it back, and the form is
        /// then put into OK mode. If an exception occurs, the error is shown, the mode change is
        /// skipped and nothing is rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    SAPForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_PrintLblDef) as IPrintLabelDefinition;
                    (udo as UIUDOBean).LoadFromForm(SAPForm);
                    (udo as UIUDOBean).LoadToForm(SAPForm);
                    // Setting OK mode comes after LoadToForm, so the field writes just made by the
                    // document do not leave the form in another mode.
                    SAPForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_PrintLblDef reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
