/*
 * Handles data events of the DORBEFEN_Label form. Before add, update and delete, it creates a
 * label document from the factory, fills it from the form and lets the document validate. If the
 * document refuses or an exception is thrown, it shows an error in the status bar and calls
 * SetBubbleEvent(false). After add and on an allowed delete, it clears the FileNameDs user data
 * source, and after load it writes the document back to the form. The update pair shares state
 * through two static fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run
 * first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CostCenter;
using CylaLia.ProcessForce.API.Documents.EmployeesGroup;
using CylaLia.ProcessForce.API.Documents.Worker;
using CylaLia.ProcessForce.API.Documents.WorkOrder;
using PostSharp.Patterns.Diagnostics;
using ProcessForce.Data.Factories;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Models;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    /// <summary>
    /// The attribute string is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Label")]
    internal class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while it is read and validated; the
                // finally block unfreezes it even when validation throws.
                sapForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_Label) as ILabel;
                udo.LoadFromForm(sapForm);

                // A false return refuses the add, and the document's ErrorDescription is shown
                // under the add error key.
                if (!udo.LoadToFormBeforeAdd(sapForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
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
                sapForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the file name once the add has gone through; an exception here is only
                // reported, and nothing else is undone.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter; because the field is
        /// static, one value is shared by every instance and every form.
        /// </summary>
        public static ILabel tempUdo;

        public static Form tempForm;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and delete, this handler does not freeze the form, and it keeps the
                // form and document in the static fields instead of locals.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_Label) as ILabel;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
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
                // Writes the document prepared before the update onto the form stored then, not
                // onto businessObjectInfo.CurrentForm.
                tempUdo.LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;

            try
            {
                sapForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_Label) as ILabel;
                udo.LoadFromForm(sapForm);
                // CanDelete is checked before anything is cleared; the return still passes through
                // finally, so the form is unfrozen.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }

                // Runs only when the delete was allowed; a refused delete keeps the file name.
                sapForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;

            try
            {
                sapForm.Freeze(true);
                ILabel udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_Label) as ILabel;
                udo.LoadFromForm(sapForm);
                // The document is filled from the freshly loaded form and then writes itself back
                // into that same form.
                udo.LoadToForm(sapForm);
                // View mode is left as it is; any other mode is set to OK after the writes. An
                // exception in this handler is only reported, with no SetBubbleEvent call.
                if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    sapForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == compares ordinally and case-sensitively, so only the exact form type
            // DORBEFEN_Label returns true.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
