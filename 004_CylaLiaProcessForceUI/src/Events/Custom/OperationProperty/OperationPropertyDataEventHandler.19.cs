/*
 * Handles SAP Business One form data events for the "DORBEFEN_OperationProp" form: it checks
 * operation property records before add, update and delete, and adjusts the form after a record
 * loads. HandleEvent filters events by form type. Each handler creates a new operation-property
 * document through UdoFactoryClass, fills it from the form with LoadFromForm, and then asks it to
 * run a check or to write back to the form. Before-handlers cancel the action by passing false to
 * SetBubbleEvent. Failures during a check are shown in the status bar or passed as the cancel
 * reason instead of propagating.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
  [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler: ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler():base()
        {
           
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            IOperationProperty opr;
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created with an empty key and gets its contents only from the
                // form in the next step, so LoadFromForm must run before the before-add check.
                opr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                (opr as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The result of the before-add check decides whether the add goes ahead. If
                    // the check throws, a status-bar error is shown and the bubble flag is set
                    // to false.
                    SetBubbleEvent((opr as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex )
            {
                // Exceptions from creating or loading the document are rethrown unchanged, unlike
                // exceptions from the check itself, which are caught and reported.
                throw;
            }
           
        }

        /// <summary>
        /// No work is done after a successful add; the try block is empty, so this handler has no
        /// effect.
        /// </summary>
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
            IOperationProperty opr;
            try
            {
                var form = businessObjectInfo.CurrentForm;
                 // As with add, the check works only on what LoadFromForm copied from the form, so
                 // the order of these two calls matters.
                 opr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                (opr as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same rule as for add. An exception during the update check is reported and
                    // sets the bubble flag to false.
                    SetBubbleEvent((opr as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
            
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {

                // Unlike the add and update handlers, this one takes the form from the
                // application's active form rather than from businessObjectInfo.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationProperty opr = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OperationProperty);
                try
                {
                    // Freezing stops the form redrawing while it is read. The finally block
                    // unfreezes it even when loading or CanDelete throws, so a failure cannot
                    // leave the form frozen.
                    form.Freeze(true);
                    (opr as API.Core.UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, the document's ErrorDescription goes with the
                    // false bubble flag as the reason the delete was refused.
                    if (!opr.CanDelete())
                        SetBubbleEvent(false, opr.ErrorDescription);

                }
                catch (Exception ex)
                {
                    // Any exception while loading or checking cancels the delete instead of
                    // propagating, and the exception message becomes the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);

                }
            }
            catch(Exception ex)
            {
                throw;
            }
            
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // Loading from the form and writing straight back lets the document refresh the
                // form's contents from the record that was just loaded.
                var opr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                (opr as API.Core.UIUDOBean).LoadFromForm(form);
                (opr as API.Core.UIUDOBean).LoadToForm(form);

                // In view mode, neither the form mode nor the editable state of the code box is
                // changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    
                    form.Mode = BoFormMode.fm_OK_MODE; // Force refresh of Add Mode form - so the form disable some items - so Code wont be editible etc.
                    // The "oprCodBox" item stays editable only while the record can still be
                    // deleted; once CanDelete returns false, the code can no longer be edited.
                    if (!opr.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = false;
            try
            {
                // Only events from forms whose FormTypeEx equals the type named in the EnableEvent
                // attribute are handled; events from any other form return false.
                result = businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
               
            }
            catch (Exception ex)
            {

                throw;
            }
            return result;
        }
    }
}
