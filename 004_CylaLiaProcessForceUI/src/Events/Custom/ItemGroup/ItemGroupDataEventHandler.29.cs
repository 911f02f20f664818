/*
 * Handles data events for the item group form: it checks an item group before add, update and
 * delete, and refreshes the form after a record loads. Each handler takes the active form, freezes
 * it, creates a new item group document from the factory, fills it from the form and lets that
 * object check or rewrite the form. A false result or an exception cancels the event through
 * SetBubbleEvent with a message. The form is unfrozen in finally, so it is released even when a
 * step throws.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    [Log]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is committed. The document reads the form, then LoadToFormBeforeAdd
        /// decides the outcome. On false, the add is cancelled with the group's ErrorDescription;
        /// on true, bubbling is set explicitly so the add goes on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemGroup NewGroup = ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;
                (NewGroup as UIUDOBean).LoadFromForm(form, true);
                if (!(NewGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, NewGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // An exception from the factory or from either bean call also cancels the add,
                // passing the exception text instead of ErrorDescription.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add, clears the GroupName user data source on the active form.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Follows the same steps as the add check, but calls LoadToFormBeforeUpdate to decide
        /// whether the update goes on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemGroup NewGroup = ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;
                (NewGroup as UIUDOBean).LoadFromForm(form, true);
                if (!(NewGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, NewGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            // The document is created before the try block and before the form is frozen, so a
            // failure in the factory leaves this method instead of cancelling the event through
            // SetBubbleEvent.
            IItemGroup NewGroup = ProcessForce.API.Core.Factory.UdoFactoryClass
                .CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;
            try
            {
                form.Freeze(true);

                (NewGroup as UIUDOBean).LoadFromForm(form);
                // When CanDelete is false, a status bar message is shown from its key and the
                // delete is cancelled. When it is true, SetBubbleEvent is not called here at all.
                if (!NewGroup.CanDelete())
                {
                    StatusBarTools.DisplayMessage(
                        "DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, NewGroup.ErrorDescription);
                }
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

        /// <summary>
        /// After a record loads, the document reads the form and then writes back to it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemGroup NewGroup = ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.oItemGroup) as IItemGroup;
                (NewGroup as UIUDOBean).LoadFromForm(form);
                (NewGroup as UIUDOBean).LoadToFormAfterLoad(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is ordinal and case-sensitive, so only this exact form type is handled
            // and every other form is ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
