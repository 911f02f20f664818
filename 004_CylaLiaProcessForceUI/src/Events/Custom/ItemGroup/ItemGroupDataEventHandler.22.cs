/*
 * Handles data events for the item group form by building an item group document through the UDO
 * factory and passing the active form to it. Before add and update, the document reads the form
 * and writes back to it, and the event is cancelled with the document's error text if that step
 * fails. A successful add clears the GroupName user data source. Before a delete, the event is
 * cancelled if the document reports it cannot be deleted, and after a load the document refreshes
 * the form. Any exception in these handlers cancels the event with the exception message, and
 * HandleEvent restricts all of this to DORBEFEN_OIGroup forms.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against, so the
    /// two should be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
            
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from ActiveForm, not from businessObjectInfo.FormUID, so this assumes
            // the form raising the event is the active one.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suppresses redraws while the document reads and writes form fields; the
                // finally block unfreezes the form on success, on the early return and on any
                // exception.
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup itemGroup;
                // With the `as` cast, an unexpected factory result becomes null, and the next call
                // then throws into the catch, which cancels the add.
                itemGroup = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                                                   CylaLia.
                                                                                                       ProcessForce.
                                                                                                       API.Core.
                                                                                                       ObjectTypes.
                                                                                                       ItemGroup) as
                            CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup);

                // LoadFromForm gets true here and in the update path, but no second argument in
                // the delete and load paths.
                itemGroup.LoadFromForm(form,true);
                // A false result cancels the add and shows the document's ErrorDescription; a true
                // result lets it continue.
                if (!itemGroup.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);

            }
            catch (System.Exception e)
            {
                // Any failure, including a null document, blocks the add and reports the exception
                // message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The field is cleared only when the add actually succeeded, so a failed add leaves
            // the user's input in place.
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }
            // This handler finds the form through FormUID from the event info instead of
            // ActiveForm.
            GetApplication().Forms.Item(businessObjectInfo.FormUID).DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Same steps as before add, except that validation goes through
                // LoadToFormBeforeUpdate.
                form.Freeze(true);
                API.Documents.ItemGroup.IItemGroup itemGroup;
                itemGroup = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                                                   CylaLia.
                                                                                                       ProcessForce.
                                                                                                       API.Core.
                                                                                                       ObjectTypes.
                                                                                                       ItemGroup) as
                            CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup);

                itemGroup.LoadFromForm(form,true);
                // A false result cancels the update with the document's ErrorDescription.
                if (!itemGroup.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);

            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
             // Unlike the other handlers, the document is created before the try, so a factory
             // exception here escapes this handler's catch and occurs before the form is frozen.
             SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
             API.Documents.ItemGroup.IItemGroup itemGroup;
                itemGroup = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                                                   CylaLia.
                                                                                                       ProcessForce.
                                                                                                       API.Core.
                                                                                                       ObjectTypes.
                                                                                                       ItemGroup) as
                            CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup);
            try
            {
                form.Freeze(true);
                itemGroup.LoadFromForm(form);
                // When CanDelete is false, a status bar message is shown by its resource key and
                // the delete is cancelled. When it is true, this handler makes no SetBubbleEvent
                // call.
                if (!itemGroup.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }

            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a load, the document is rebuilt from the form and writes back to it; the result of
        /// LoadToFormAfterLoad is ignored.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                API.Documents.ItemGroup.IItemGroup itemGroup;
                itemGroup = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                                                   CylaLia.
                                                                                                       ProcessForce.
                                                                                                       API.Core.
                                                                                                       ObjectTypes.
                                                                                                       ItemGroup) as
                            CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup);
                itemGroup.LoadFromForm(form);
                itemGroup.LoadToFormAfterLoad(form);

            }
            catch (System.Exception e)
            {
                // Even after a load, an exception is reported through SetBubbleEvent(false) with
                // its message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so the form type must match exactly.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OIGroup are handled; every other form type is ignored by
            // this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
