/*
 * Checks and syncs Label documents on the DORBEFEN_Label form around add, update, delete and load.
 * Each handler builds an ILabel from the factory, fills it from the form with LoadFromForm, and
 * then either checks it or writes it back to the form. A failed check or an exception shows a
 * status-bar error, and in the Before handlers also calls SetBubbleEvent(false) to stop the
 * operation. The update pair shares tempForm and tempUdo, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same update.
 */
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.RoutingDocument;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Actions.Documents.Label;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Queries.ProductionOrder.Specific;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.Core.UI.EventArguments;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
        
    {
        [Log(AttributeExclude = true)]
        public LabelDataEventHandler() { }

        /// <summary>
        /// Runs before a Label is added and can cancel the add when the document built from the
        /// form fails its pre-add step.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while data moves; the finally block unfreezes
                // it even after an exception, so it is never left frozen.
                form.Freeze(true);
               
                ILabel udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);               
                // A false return means the pre-add step failed; the reason is read from
                // udo.ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", err.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a successful add and only clears the file-name user data source; errors here
        /// are reported but cannot undo the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch(Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", err.Message);
            }
        }

        /// <summary>
        /// Unlike add and delete, this does not freeze the form, and it keeps the form and document
        /// in shared fields for the matching after-update handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {               
               tempForm = businessObjectInfo.CurrentForm;
               tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
               (tempUdo as UIUDOBean).LoadFromForm(tempForm);
               // A false return cancels the update, and ErrorDescription supplies the message
               // shown.
               if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
               {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
               }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", err.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Reuses the document captured before the update, so values computed during
        /// LoadToFormBeforeUpdate are written back to the form once the update is done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                (tempUdo as UIUDOBean).LoadToForm(tempForm);                
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", err.Message);
            }
            
        }

        /// <summary>
        /// Runs before a delete and vetoes it when the document reports it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                
                ILabel udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;                
                (udo as UIUDOBean).LoadFromForm(form);
               
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // The file-name user data source is cleared whether or not CanDelete passed, since
                // this line runs outside the if block.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx= string.Empty;


            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", err.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, rebuilding the document from the form and writing it back
        /// refreshes the form with the document's values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ILabel udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // The form is put in OK mode after LoadToForm has written its values, so a record
                // that was only loaded is not left marked as edited; view mode is kept, so a
                // read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", err.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Label form type are handled here; every other form is
            // passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
