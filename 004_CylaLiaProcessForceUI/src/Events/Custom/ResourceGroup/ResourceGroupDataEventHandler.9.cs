/*
 * Validates resource group records on the SAP Business One form before they are added, updated or
 * deleted, and sets whether the group code field can be edited after a record loads. Each handler
 * that does work creates an empty resource group document through the factory, fills it from the
 * form, and then asks that document's own check for a decision. A false decision is passed to
 * SetBubbleEvent, which stops the form action. No state is kept between calls. HandleEvent selects
 * which events reach these handlers.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [ExtreemeLogger]

    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        #region Public Methods and Operators

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                // The document starts empty, with an empty code, and is filled from the form's
                // current fields before any check runs.
                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup) as IResourceGroup;
                (doc as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm);

                try
                {
                    // LoadToFormBeforeAdd returns a bool, which becomes the bubble event directly,
                    // so a false result cancels the add without any message from this handler.
                    SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(businessObjectInfo.CurrentForm));
                }
                catch (Exception error)
                {
                    // An exception from the check shows a status bar message and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {error.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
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
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup) as IResourceGroup;
                (doc as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm);

                try
                {
                    // This mirrors the add path but uses the update check, and the update error
                    // text if the check throws.
                    SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeUpdate(businessObjectInfo.CurrentForm));
                }
                catch (Exception error)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {error.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
            try
            {
                // Delete reads the application's active form rather than the event's form, so the
                // document is filled from whichever form is active.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup);
                try
                {
                    // Freezing suspends redraw while the document reads the form, and the finally
                    // block unfreezes it even when loading or the check throws.
                    form.Freeze(true);

                    (doc as UIUDOBean).LoadFromForm(form);

                    // When deletion is refused, the document's ErrorDescription is passed along as
                    // the cancel message.
                    if (!doc.CanDelete())
                        SetBubbleEvent(false, doc.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any failure while loading or checking also cancels the delete, using the
                    // exception text as the message.
                    SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btResourceGroup) as IResourceGroup;
                (doc as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm);
                (doc as UIUDOBean).LoadToForm(businessObjectInfo.CurrentForm);
                // The same delete check sets whether the group code field can be edited, so the
                // code is locked exactly when the group may not be deleted.
                if (!doc.CanDelete())
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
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
                // Only events from forms whose type is "DORBEFEN_ResourceGroup" return true.
                // Events from every other form type return false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
    }
}
