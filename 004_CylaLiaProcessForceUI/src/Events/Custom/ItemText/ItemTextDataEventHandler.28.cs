/*
 * Checks and syncs item text records on "DORBEFEN_IText" forms around add, update, delete and
 * load. Each handler builds a fresh ItemText document from the factory and fills it from the form
 * with LoadFromForm. It then either validates the document or writes it back with LoadToForm.
 * Before handlers cancel the action through SetBubbleEvent(false), passing the document's error
 * text or the exception message. The form is frozen during the work and unfrozen in finally
 * blocks, so it does not stay frozen when a step throws.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new document is made for each event, so no state carries over between
                // handlers; its content comes only from what LoadFromForm reads.
                IItemText oItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as IItemText;
                ((oItemText as UIUDOBean)).LoadFromForm(form);
                // If LoadToFormBeforeAdd returns false, the add is blocked and
                // oItemText.ErrorDescription is reported; if it returns true, the add goes ahead.
                if (!((oItemText as UIUDOBean)).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, oItemText.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception also cancels the add and shows its message.
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Clears the "GroupName" user data source once the add has gone through, so the field
            // is left empty on the form.
            form.DataSources.UserDataSources.Item("GroupName").Value = "";                                
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemText oItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as IItemText;
                ((oItemText as UIUDOBean)).LoadFromForm(form);
                if (!((oItemText as UIUDOBean)).LoadToFormBeforeUpdate(form))
                    this.SetBubbleEvent(false, oItemText.ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID instead of
            // using the active form. It has no catch, so an exception still unfreezes the form but
            // is then passed on.
            SAPbouiCOM.Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemText oItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as IItemText;
                ((oItemText as UIUDOBean)).LoadToForm(form);
                try
                {
                    // Item throws if the "Load" user data source does not exist yet. The catch
                    // then adds it as a short number of length 5 and sets it to "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch (Exception)
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IItemText oItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as IItemText;
            try
            {
                form.Freeze(true);
                (oItemText as UIUDOBean).LoadFromForm(form);
                // When CanDelete is false, a status bar message is shown and the delete is
                // cancelled with the document's error description.
                if (!oItemText.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, oItemText.ErrorDescription);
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

        /// <summary>
        /// Reads the loaded record from the form and writes it back through LoadToForm, refreshing
        /// whatever the document sets on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemText oItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as IItemText;
                ((oItemText as UIUDOBean)).LoadFromForm(form);
                ((oItemText as UIUDOBean)).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_IText" reach these handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
