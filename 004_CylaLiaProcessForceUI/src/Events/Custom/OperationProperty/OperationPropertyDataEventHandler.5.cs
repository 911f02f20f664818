using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.UI.Common.Search;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// Operation Property custom DataEvent Handler
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler() : base() { }

        /// <summary>
        /// Handels the Before Add Event in the given form.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A fresh bean is built on every event and filled from the current form, so no state
            // carries over between events.
            IOperationProperty iOperationProperty = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfc_OperationProperty) as IOperationProperty;
            (iOperationProperty as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The value returned by the bean decides whether the add continues; false cancels
                // it.
                this.SetBubbleEvent((iOperationProperty as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // When validation throws, a status bar message is shown and the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Handels the After Add Event in the given form.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Handels the Before Update Event in the given form.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationProperty iOperationProperty = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfc_OperationProperty) as IOperationProperty;
            (iOperationProperty as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The value returned by the bean decides whether the update continues; false
                // cancels it.
                this.SetBubbleEvent((iOperationProperty as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // As with add, an exception reports the error and cancels the update.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Handels the After Update Event in the given form.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Handels the Before Delete Event in the given form.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than the one in the event info, so the delete check
            // reads whichever form is in front at that moment.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty oDoc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfc_OperationProperty);
            try
            {
                // Freezes the form so the reload does not redraw field by field; the finally block
                // always unfreezes it, even when the check throws.
                form.Freeze(true);
                (oDoc as API.Core.UIUDOBean).LoadFromForm(form);
                if (!oDoc.CanDelete())
                    this.SetBubbleEvent(false, oDoc.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any failure while checking also cancels the delete, so a record is removed only
                // when the check finishes and allows it.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Handels the After Load Event in the given form.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationProperty iOperationProperty = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfc_OperationProperty) as IOperationProperty;
            (iOperationProperty as API.Core.UIUDOBean).LoadFromForm(form);
            (iOperationProperty as API.Core.UIUDOBean).LoadToForm(form);
            // View mode stays untouched; any other mode is reset to OK because loading values into
            // the form can leave it looking modified.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // A record that CanDelete rejects is still in use, so its code is locked against
                // editing; otherwise it is reopened, since the same form instance is reused for
                // other records.
                if (!iOperationProperty.CanDelete())
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }

        }

        /// <summary>
        /// Checks whether the event belongs to this form type.
        /// </summary>
        /// <param name="businessObjectInfo">Current form information.</param>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type are handled; all others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
