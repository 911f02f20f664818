/*
 * Checks and reloads print label definition forms around SAP Business One data events. Before an
 * add, update or delete, it builds a PrintLabelDefinition document from the form and checks it. On
 * rejection or an exception it shows a status bar error and calls SetBubbleEvent(false) to cancel
 * the action. OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo
 * fields, and OnFormDataUpdateAfter reloads that same document, so it relies on the before-update
 * handler having run first. After a load the document is written back into the form, and
 * HandleEvent limits which forms these handlers see.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public PrintLabelDefinitionDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form's fields into a new document, then lets LoadToFormBeforeAdd check it and
        /// write back to the form; a false result cancels the add and shows the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document writes into it;
                    // the finally block unfreezes it even when an exception is thrown.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    // An exception while checking also cancels the add rather than escaping the
                    // handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Only exceptions from outside the inner try, such as reading CurrentForm or
                // unfreezing, reach the caller.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in fields so OnFormDataUpdateAfter can write this same document back
                    // into this same form after SAP saves the update.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // A false result cancels the update and shows the document's ErrorDescription,
                    // as in the add path.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates a one-character "Load" user data source on the form; any failure,
                    // such as the source already existing from an earlier update, is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success and the failure path.
                    tempForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    // A reload error is only reported, because the update has already been saved.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                }
                try
                {
                    // Sets "Load" to "1" after the reload; failures here are also ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // CanDelete decides whether the record may go; false cancels the delete and
                    // shows ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // LoadToForm writes into the form's fields, so the mode is set back to OK to
                    // show the loaded record as unchanged.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception e)
                {
                    // Errors are only reported here, since the load has already happened and there
                    // is nothing left to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_PrintLblDef" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The C# string == is an ordinal, case-sensitive match, and a null FormTypeEx
                // gives false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
