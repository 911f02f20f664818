/*
 * Checks and syncs item group forms around their data events. Before an add or update, and after a
 * load, each handler creates a new item group document from the UDO factory, fills it from the
 * active form, and hands the form back to the document. Before an add, update or delete, a false
 * bubble result with a message cancels the action. Exceptions produce that same false result. The
 * active form is frozen while a handler works and unfrozen in a finally block, so an error still
 * leaves it unfrozen.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    [Log("extreeme")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the form's record is added. A false result from the document, or any
        /// exception, blocks the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var applicationForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                applicationForm.Freeze(true);

                // A new empty document is created on every event, so no state carries over between
                // calls.
                IItemGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroupUDO) as IItemGroup;

                (document as UIUDOBean).LoadFromForm(applicationForm, true);

                // A false result means the form data failed the document's pre-add rules, and the
                // document's ErrorDescription becomes the message shown to the user.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(applicationForm))
                {
                    this.SetBubbleEvent(false, document.ErrorDescription);
                    return;
                }
                // The add goes ahead only when this line is reached.
                this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                applicationForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = ConnectionHolder.Application.Forms.ActiveForm;
            // Clears the GroupName user data source once the add has finished, so that value does
            // not carry into the next entry.
            oForm.DataSources.UserDataSources.Item(@"GroupName").Value = "";
        }

        /// <summary>
        /// Follows the same steps as the add path, but applies the document's pre-update rules
        /// through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var applicationForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                applicationForm.Freeze(true);

                IItemGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroupUDO) as IItemGroup;

                (document as UIUDOBean).LoadFromForm(applicationForm, true);

                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(applicationForm))
                {
                    this.SetBubbleEvent(false, document.ErrorDescription);
                    return;
                }
                this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                applicationForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Stops deletion of a group that the document reports as still in use. This handler sets
        /// the bubble result only when it refuses the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = ConnectionHolder.Application.Forms.ActiveForm;

            IItemGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                .CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroupUDO) as IItemGroup;

            try
            {
                oForm.Freeze(true);

                (document as UIUDOBean).LoadFromForm(oForm);
                // When CanDelete is false, a status bar message is shown by its key, and then the
                // delete is cancelled with the document's error text.
                if (!document.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage(
                        "DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    this.SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and is passed the same form through
        /// LoadToFormAfterLoad. An exception is reported through the bubble result.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var applicationForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                applicationForm.Freeze(true);

                IItemGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIGroupUDO) as IItemGroup;

                (document as UIUDOBean).LoadFromForm(applicationForm);
                (document as UIUDOBean).LoadToFormAfterLoad(applicationForm);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                applicationForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OIGroup are handled, so the overrides never run for other
            // forms that share the event.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
