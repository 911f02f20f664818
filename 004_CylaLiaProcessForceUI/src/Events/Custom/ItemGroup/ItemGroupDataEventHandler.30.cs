/*
 * Handles data events on item group forms. Before an add or update, it builds a fresh item group
 * object from the active form and lets the object write back to the form. If that fails, false and
 * the object's ErrorDescription go to SetBubbleEvent. Before a delete, it asks the object whether
 * deletion is allowed. After a load, it writes derived values back to the form. Every handler
 * reads the active form when called, freezes it during the work and unfreezes it in finally.
 * Exceptions are passed as false with their message.
 */
#pragma warning disable

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The same form type string appears as a literal in HandleEvent, so changing one without the
    /// other puts them out of step.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemGroup udo;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new object is created for each event with an empty key; its data is taken from
                // the form on the next line, with true as the second argument.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idItemGroup) as IItemGroup;
                (udo as UIUDOBean).LoadFromForm(form, true);
                // SetBubbleEvent receives true explicitly on success, so the outcome is always set
                // on this path.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                // Unfreezing in finally means the form does not stay frozen when loading or
                // validation throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, the "GroupName" user data source on the active form is reset to an
            // empty string.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemGroup udo;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idItemGroup) as IItemGroup;
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is needed after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemGroup udo;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            // Unlike the add and update paths, the object is created before the try, so a failure
            // here is not caught by this handler.
            udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idItemGroup) as IItemGroup;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only when deletion is refused, together with the status
                // bar message; when CanDelete returns true, nothing is set here.
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // LoadFromForm is called without the extra argument used before add and update,
                // then LoadToFormAfterLoad writes results back to the same form.
                IItemGroup udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idItemGroup) as IItemGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler only acts on forms whose FormTypeEx is exactly "DORBEFEN_OIGroup", the
            // same type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
