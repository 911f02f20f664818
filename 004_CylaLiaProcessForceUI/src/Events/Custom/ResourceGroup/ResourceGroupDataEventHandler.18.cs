/*
 * Handles data events of the resource group form by building a new resource group object on each
 * event and filling it from the form. Before add and update, the object's own result becomes the
 * bubble-event flag, so a false result or an exception cancels the operation. Before delete,
 * CanDelete decides whether removal goes ahead. After load, CanDelete decides whether the group
 * code field can be edited. HandleEvent limits all of this to the one form type string also named
 * in the attribute.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.DataAccess;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.UI.Common;

using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler()
            : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Each event builds its own object and fills it from the form, and the class keeps no
            // fields, so nothing carries over between events.
            var row = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
            (row as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's result decides whether the add goes on. If it throws, the error is
                // shown and the add is stopped.
                SetBubbleEvent((row as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The message is the translated prefix and the exception text joined as "prefix:
                // message".
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var row = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
            (row as UIUDOBean).LoadFromForm(form);
            try
            {
                // Same rule as for add: the bean's result decides the update, and an exception
                // is shown and stops the update.
                SetBubbleEvent((row as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and update, the form comes from the application's active form, not from
            // businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup row = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup);
            try
            {
                // The form is frozen while the object loads, and the finally block unfreezes it
                // even if loading or CanDelete throws.
                form.Freeze(true);
                (row as UIUDOBean).LoadFromForm(form);

                // Only a failed check sets the flag here, using the object's ErrorDescription as
                // the message; when the check passes, the flag is left as it was.
                if (!row.CanDelete())
                    SetBubbleEvent(false, row.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup row = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
            (row as UIUDOBean).LoadFromForm(form);
            (row as UIUDOBean).LoadToForm(form);
            // A group that cannot be deleted gets a read-only grpCodBox. Otherwise the box is made
            // editable again, since the same form may have shown a locked group earlier.
            if (!row.CanDelete())
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            }
            else
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so events from any other form type are
            // not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
