/*
 * Handles SAP Business One data events for item text forms. Before add and update, it creates an
 * empty item text document through the UDO factory and fills it from the active form. The
 * document's before-add or before-update check then decides whether the event continues, and a
 * refusal passes the document's error text along. After update and after load, it writes document
 * data back into the form. Before delete, it stops removal when the document reports that it
 * cannot be deleted. Each handler freezes the form while it works and unfreezes it in a finally
 * block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Items;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextDataEventHandler() : base()
        { }

        /// <summary>
        /// SetBubbleEvent(false, ...) cancels the add and shows the given message. An exception
        /// thrown anywhere in the try block also cancels the add, using the exception's message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
           
            // The form is fetched before the try so that the finally block can unfreeze it.
            // Because this line sits outside the try, a failure here is not turned into a
            // cancelled event.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var doc = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText_ObjectTypeId) as IItemText);
                (doc as UIUDOBean).LoadFromForm(form);
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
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
            finally { form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs after a successful add and resets the GroupName user data source on the
                // active form to an empty string. Any failure is rethrown to the caller.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var doc = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText_ObjectTypeId) as IItemText);
                (doc as UIUDOBean).LoadFromForm(form);

                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

            }
            finally{ form.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Unlike the other handlers, this one finds its form by the event's FormUID rather
                // than by taking the active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // The fresh document goes straight to LoadToForm here, without LoadFromForm
                    // being called first.
                    form.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText_ObjectTypeId) as IItemText) as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the Load user data source does not exist yet. The catch
                        // then creates it as a short number of size 5 and sets the value again, so
                        // the form ends with Load set to "4" either way.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally { form.Freeze(false); }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception from the factory is not
            // caught here and does not cancel the delete.
            var doc = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText_ObjectTypeId) as IItemText);
            try
            {
                form.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called, and the delete
                // proceeds with whatever bubble state the base class holds.
                if (!doc.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, doc.ErrorDescription);
                }

            }
            catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
           
            try
            {
                form.Freeze(true);
                
                // Reads the just-loaded values from the form into the document and then writes
                // them back through the document's LoadToForm. An exception cancels the event with
                // its message.
                IItemText doc = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText_ObjectTypeId) as IItemText);
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IText are handled, which matches the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText"); ;
        }
    }
}
