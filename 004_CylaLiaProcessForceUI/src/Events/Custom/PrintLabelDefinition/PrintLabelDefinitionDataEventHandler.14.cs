/*
 * Validates and refreshes print label definition records on their form. Before an add, update or
 * delete, a new print label definition document is built from the form through the factory and
 * checks the data. A failed check or an exception shows an error in the status bar and cancels the
 * event. After a load or update, the document is read from the form and written back into it. The
 * update pair passes the form and document through the tempForm and tempUdo fields, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first for the same form.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.Interfaces;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing hides the redraws while the document reads and writes the form, and the
                // finally block unfreezes it even if validation throws.
                form.Freeze(true);
                // The "as" cast yields null if the factory returns some other type, so the
                // UIUDOBean call below would then throw and end in the catch.
                IPrintLabelDefinition printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLT) as IPrintLabelDefinition;
                ((UIUDOBean)printLabelDefinition).LoadFromForm(form);
                // LoadFromForm fills the document first, so LoadToFormBeforeAdd checks the values
                // the user entered. A false result cancels the add and shows the document's own
                // error text.
                if (!((UIUDOBean)printLabelDefinition).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printLabelDefinition.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
                // this same form and document after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLT) as IPrintLabelDefinition;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // This is the same pattern as the add check but uses the update check, and failing
                // it clears the bubble flag so the update is cancelled.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Any error from adding the data source is ignored so the refresh below still runs.
            try
            {
                // user datasource with load flag is required so that after load we know whether the form data was loaded indeed.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            // This writes the document kept from OnFormDataUpdateBefore back into the form. The
            // form is unfrozen on both paths, although OnFormDataUpdateBefore does not freeze it.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }

            try
            {
                // The flag is set to "1" only after LoadToForm has been attempted, and any error
                // here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrintLabelDefinition printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLT) as IPrintLabelDefinition;
                ((UIUDOBean)printLabelDefinition).LoadFromForm(form);
                // CanDelete decides from the data read off the form. False or an exception stops
                // the deletion with the document's reason.
                if (!printLabelDefinition.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printLabelDefinition.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a record is loaded, the document is read from the form and written
                // straight back so the form shows what LoadToForm fills in.
                IPrintLabelDefinition printLabelDefinition = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLT) as IPrintLabelDefinition;
                ((UIUDOBean)printLabelDefinition).LoadFromForm(form);
                ((UIUDOBean)printLabelDefinition).LoadToForm(form);
                // OK mode is set after LoadToForm so the loaded record is shown in OK mode even
                // though values were just written into the form.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load error is only reported, and unlike the before-events the bubble flag is
                // left untouched.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The exact, case-sensitive match limits these overrides to forms whose FormTypeEx
            // equals DORBEFEN_PrintLblDef.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
