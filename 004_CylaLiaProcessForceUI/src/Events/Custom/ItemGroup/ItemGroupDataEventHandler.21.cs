/*
 * Handles SAP Business One data events for the item group form by building an item group document
 * from the active form and letting it decide whether each change may go ahead. Before add and
 * update, the document reads the form, checks and adjusts it, and cancels the event with its error
 * description when the check fails. Before delete, the event is cancelled when the document
 * reports that the group cannot be deleted. After load, the document writes its values back onto
 * the form. Each handler that works on the form freezes it first and unfreezes it in a finally
 * block, so the form is released even on error.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    #region ITEM GROUP DATA EVENT HANDLER
    /// <summary>
    /// The same form type string is tested exactly in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo, so
            // this relies on the form raising the event being the one in focus.
            Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                sapForm.Freeze(true);

                // A fresh, empty document is created for each event and filled only from the
                // form's current contents.
                IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(sapForm, true);
                // When LoadToFormBeforeAdd returns false the add is cancelled and the document's
                // ErrorDescription is passed along as the message.
                if (!(itemGroup as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or checking the document also cancels the add, with
                // the exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
            // Once the add has gone through, the GroupName user data source is cleared to an empty
            // string.
            sapForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                sapForm.Freeze(true);
                IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(sapForm, true);
                // Mirrors the add path: a false result from LoadToFormBeforeUpdate cancels the
                // update with the document's error description.
                if (!(itemGroup as UIUDOBean).LoadToFormBeforeUpdate(sapForm))
                {
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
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
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so an exception here is not caught and the
            // form has not been frozen yet.
            IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
            try
            {
                sapForm.Freeze(true);
                (itemGroup as UIUDOBean).LoadFromForm(sapForm);
                // Only the failing case calls SetBubbleEvent; when CanDelete is true the bubble
                // state is left untouched.
                if (!itemGroup.CanDelete())
                {
                    // The status bar message is shown first, and the event is then cancelled with
                    // the document's own error description.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemGroup.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                sapForm.Freeze(true);

                // After load, the document reads the form and then LoadToFormAfterLoad writes its
                // values back onto the same form.
                IItemGroup itemGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                (itemGroup as UIUDOBean).LoadFromForm(sapForm);
                (itemGroup as UIUDOBean).LoadToFormAfterLoad(sapForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events raised from the DORBEFEN_OIGroup form are handled; the comparison is
            // exact and case-sensitive, so any other form type is ignored.
            bool formResult = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            return formResult;
        }
    }
    #endregion

}
