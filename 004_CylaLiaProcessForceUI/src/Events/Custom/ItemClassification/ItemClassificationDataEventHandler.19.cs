/*
 * Handles the data events of forms whose type is DORBEFEN_ItemClass by passing the form's contents
 * through a new item classification document. Before an add, update or delete, the document is
 * filled from the form and then asked to check or adjust it. SetBubbleEvent then lets the action
 * go ahead or cancels it with a message. After an update or a load, the document writes its data
 * back to the form, and after an add the GroupName user data source is cleared. Each event creates
 * its own document, so nothing is kept between calls, and every handler that freezes the form
 * unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClass")]

    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
            : base()
        {
        } 

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            // The form is taken as the active form rather than from businessObjectInfo.FormUID, so
            // this relies on the Item Classification form having focus when the add fires.
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // LoadFromForm copies the form's current values into the new document before
                // LoadToFormBeforeAdd checks them and may write back to the form.
                IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (ItemClassification as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows the document's ErrorDescription, and an
                // exception below cancels it with the exception message.
                if ((ItemClassification as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                {
                    SetBubbleEvent(false, ItemClassification.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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
        /// The cast assumes the GroupName user data source exists on the active form, and clearing
        /// it empties that field after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName") as SAPbouiCOM.UserDataSource).Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (ItemClassification as UIUDOBean).LoadFromForm(form);
                // This follows the same flow as the add check, but through LoadToFormBeforeUpdate.
                if ((ItemClassification as UIUDOBean).LoadToFormBeforeUpdate(form) == false)
                {
                    SetBubbleEvent(false, ItemClassification.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler looks the form up by the event's FormUID. It has no catch, so an
            // exception propagates to the caller after the finally block unfreezes the form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (ItemClassification as UIUDOBean).LoadToForm(form);

				// Item throws when the form has no Load user data source yet, and the catch then
				// adds one as a short number of size 5 and sets the same value 4.
				try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";    
				}
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {

			Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory failure is not caught here and
            // happens before the form is frozen.
            IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
            try
            {
                form.Freeze(true);
                (ItemClassification as UIUDOBean).LoadFromForm(form);
                
                // When CanDelete returns false, a status bar message is shown by its resource key
                // and the delete is cancelled. Otherwise the bubble event is not set here.
                if (ItemClassification.CanDelete() == false)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, ItemClassification.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After a record loads, the document reads the form and then writes back to it.
                IItemClassification ItemClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemClassification) as IItemClassification;
                (ItemClassification as UIUDOBean).LoadFromForm(form);
                (ItemClassification as UIUDOBean).LoadToForm(form);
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
        /// Only forms of type DORBEFEN_ItemClass are passed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // string.Equals compares the exact, case-sensitive form type.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass"));
        }
    }
}
