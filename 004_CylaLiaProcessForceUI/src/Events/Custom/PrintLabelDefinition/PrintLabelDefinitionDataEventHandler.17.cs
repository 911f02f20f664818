/*
 * Connects the SAP Business One form data events of the print label definition form to a print
 * label definition object that the factory builds fresh each time. Before add, update and delete,
 * the handlers copy the form into that object and let it validate. A failed check or any exception
 * shows a status bar error and clears the bubble flag, which cancels the operation. After load,
 * the object's view is written back to the form. Update is split across two handlers: the before
 * handler stores the form and object in the shared tempForm and tempUdo members, and the after
 * handler reloads the form from them, so it relies on the before handler having run first.
 */
#region

using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using PostSharp.Patterns.Diagnostics;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintLabelDefinition
{
    [Log(AttributePriority = 1)]
    [LogException(AttributeExclude = true)]
    internal partial class PrintLabelDefinitionDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the object reads the form, and the finally block
                // unfreezes it even when validation throws.
                tempForm.Freeze(true);

                var tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLBM) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the object rejects the data; its
                // ErrorDescription is shown and bubbling is turned off so the add does not go
                // ahead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigned to the shared members, not to locals, because OnFormDataUpdateAfter
                // reuses this same form and object once the update has gone through.
                tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.DORBEFEN_OPLBM) as IPrintLabelDefinition;

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Same rule as the add path: a false result reports ErrorDescription and
                    // cancels the update.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription);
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
                            // Errors from adding the Load user data source are swallowed, so a
                            // source already added to this form by an earlier call does not stop
                            // the reload below.
                            tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            (tempUdo as UIUDOBean).LoadToForm(tempForm);
                            // The form is unfrozen in both branches because this handler has no
                            // finally block.
                            tempForm.Freeze(false);
                        }
                        catch (Exception ex)
                        {
                            tempForm.Freeze(false);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                        }

                        try
                        {
                            // Load is set to 1 only after LoadToForm has run, and any error doing
                            // so is ignored.
                            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                        catch (Exception)
                        {
                        }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLBM) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Only the object's CanDelete decides here; the form is read but neither validated
                // nor rewritten.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPLBM) as IPrintLabelDefinition;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Setting OK mode after writing the object's values marks the loaded record as
                // unchanged.
                tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load failures are only reported, since there is no operation to cancel after the
                // load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matching on FormTypeEx limits every handler above to the print label definition
            // form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintLblDef";
        }
    }
}
