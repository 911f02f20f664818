/*
 * Handles SAP Business One data events for item text forms. Before an add or update it builds an
 * item text object from the form, asks it to validate and write back, and cancels the event with a
 * message if that returns false or throws. After an update it writes a fresh object into the form
 * and sets the "Load" user data source to "4", and after an add it clears "GroupName". Delete is
 * cancelled when the object reports it cannot be deleted. Every handler freezes the form while
 * working and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using System.Windows.Forms;
using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.UdtGrid;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.DiManager;
using CylaLia.Core.Tools.Messages;
using CylaLia.Core.Tools;
using CylaLia.Core.Adapters;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.Menu;
using CylaLia.ProcessForce.API.Documents.ItemText;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler:ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        {}

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Acts on whichever form is active, not the form named by businessObjectInfo.FormUID
            // as OnFormDataUpdateAfter does.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suspends redraw during the load and write-back; the finally block
                // unfreezes even when an exception is caught.
                form.Freeze(true);
                var itextRow = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                (itextRow as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add, passing the object's ErrorDescription as the
                // message.
                if (!(itextRow as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itextRow.ErrorDescription);
                else
                {
                    // Setting true explicitly lets the add go ahead.
                    SetBubbleEvent(true);
                }
            }
            catch(Exception e)
            {
                // Any exception from creating or loading the object also cancels the add, showing
                // the exception text.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs only after a successful add, leaving the group name blank for the next entry.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itextRow = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                (itextRow as UIUDOBean).LoadFromForm(form);
                // Same flow as the add path, but validated through the update check.
                if (!(itextRow as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itextRow.ErrorDescription);
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by the UID carried in the event rather than taking the active
            // form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when no "Load" source exists; the catch then adds it as a short
                    // number of length 5 and sets the same value.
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
                // There is no catch here, so exceptions reach the caller after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so an exception here skips the catch and does not cancel
            // the delete.
            var itextRow = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
            try
            {
                form.Freeze(true);
                (itextRow as UIUDOBean).LoadFromForm(form);
                // When CanDelete is true, the bubble setting is left untouched and the delete
                // proceeds.
                if (!itextRow.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itextRow.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var f = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                f.Freeze(true);
                // Loading from the form and writing straight back refreshes the form from the
                // object after a record is loaded.
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                (doc as UIUDOBean).LoadFromForm(f);
                (doc as UIUDOBean).LoadToForm(f);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                f.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only forms of type DORBEFEN_IText, the same type named in EnableEvent.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
