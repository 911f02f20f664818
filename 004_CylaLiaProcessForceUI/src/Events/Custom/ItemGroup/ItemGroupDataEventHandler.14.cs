/*
 * Validates and adjusts item group data on the active form around form data events. Before an add
 * or an update, it builds an item group document from the form and lets it check and adjust the
 * form; the event is vetoed if that check fails or throws. Before a delete, removal is refused
 * when the document reports that it cannot be deleted. After a load, the form is refreshed from
 * the document. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// HandleEvent compares against the same form type string as this attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken as whichever one is active when the event fires.
            SAPbouiCOM.Form appForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Freezing suspends redraw while values move between form and document; the
                // finally block unfreezes even if validation throws.
                appForm.Freeze(true);
                var entity = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
                (entity as UIUDOBean).LoadFromForm(appForm, true);
                // A false result vetoes the add and passes the document's error description; a
                // true result lets the add continue.
                if ((entity as UIUDOBean).LoadToFormBeforeAdd(appForm) == false)
                    SetBubbleEvent(false, entity.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also vetoes the add, reporting the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                appForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add, the GroupName user data source is cleared to an empty
            // string.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form appForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                appForm.Freeze(true);
                var entity = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
                (entity as UIUDOBean).LoadFromForm(appForm, true);
                // This follows the add path but calls the update hook instead.
                if ((entity as UIUDOBean).LoadToFormBeforeUpdate(appForm) == false)
                    SetBubbleEvent(false, entity.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                appForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form appForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so a failure here is not caught by
            // this handler.
            var entity = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
            try
            {
                appForm.Freeze(true);
                (entity as UIUDOBean).LoadFromForm(appForm);
                // When deletion is refused, a status bar message is shown as well as the veto.
                // When it is allowed, no bubble value is set here.
                if (entity.CanDelete() == false)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, entity.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                appForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form appForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                appForm.Freeze(true);
                IItemGroup entity = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemGroup) as IItemGroup;
                (entity as UIUDOBean).LoadFromForm(appForm);
                (entity as UIUDOBean).LoadToFormAfterLoad(appForm);
            }
            catch (Exception ex)
            {
                // The load has already happened, so this only reports the message through the
                // bubble call.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                appForm.Freeze(false);
            }
        }

        /// <summary>
        /// String.Equals is ordinal and case-sensitive, so the form type must match exactly.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reacts only to data events raised from the DORBEFEN_OIGroup form type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
