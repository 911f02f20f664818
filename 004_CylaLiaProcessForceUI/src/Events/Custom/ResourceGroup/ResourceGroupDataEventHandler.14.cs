/*
 * Validates resource group records on their form before they are added, updated or deleted, and
 * refreshes the form after a record loads. Each event handler builds a new resource group object
 * through the factory, fills it from the form, then asks it to validate, write back, or report
 * whether deletion is allowed. The outcome goes to SetBubbleEvent, so a false result stops the
 * form's own add, update or delete. Nothing is kept between events, because every call creates its
 * own object.
 */
using CylaLia.ProcessForce.UI.FormManaging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Handling;


namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    #region Events
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Handles data events only for forms of type DORBEFEN_ResourceGroup, the same type that
    /// HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The object is filled from the form first, so the check that follows judges what the
            // user entered rather than stored data.
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(form);
            // SetBubbleEvent receives the validation result, and an exception writes the error to
            // the status bar and cancels the add.
            try { this.SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeAdd(form)); }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                // The add is stopped whenever validation throws, not only when it returns false.
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(form);
            // Update follows the same pattern as add: validate the form's values, and let the
            // boolean decide whether the update goes ahead.
            try { this.SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeUpdate(form)); }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the active form instead of businessObjectInfo.CurrentForm, so the check
            // applies to whichever form has focus.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup grp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup);
            try
            {
                // Freezing the form holds back redraws while it is read; the finally block always
                // unfreezes it, even after an exception.
                form.Freeze(true);
                (grp as UIUDOBean).LoadFromForm(form);
                if (!((IUDOBean)grp).CanDelete())
                {
                    // The object's own ErrorDescription becomes the message that cancels the
                    // delete.
                    this.SetBubbleEvent(false, ((IUDOBean)grp).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after an add completes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(form);
            (resourceGroup as UIUDOBean).LoadToForm(form);
            // If the record cannot be deleted, the grpCodBox item is made non-editable for the
            // mode given by 1; otherwise it is made editable again.
            if (!((IUDOBean)resourceGroup).CanDelete())
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
            else
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match, so any other form type is ignored by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
    #endregion
}
