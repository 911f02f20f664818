/*
 * Validates and updates the item group form around its data events. Before an add or update it
 * builds an item group document through the factory, fills it from the active form and runs the
 * document's pre-add or pre-update step, then reports the result through SetBubbleEvent. A delete
 * is checked with CanDelete, a completed load runs the document's after-load step, and a completed
 * add clears GroupName. Each step that works on the form freezes the form first and unfreezes it
 * in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemGroup;
    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Errors inside the inner try do not escape: the validation error text or the exception
        /// message goes to SetBubbleEvent(false, ...). Only a failure while reading ActiveForm
        /// reaches the outer catch, which rethrows it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is the application's active form, not one looked up from
                // businessObjectInfo.
                Form formPF = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    formPF.Freeze(true);
                    // A new document with an empty key is created for each event and filled only
                    // from the form, so no state carries over between events.
                    IItemGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Group) as IItemGroup;

                    (group as UIUDOBean).LoadFromForm(formPF, true);

                    // On a false return the document's ErrorDescription becomes the message; on
                    // success, true is passed explicitly.
                    if (!(group as UIUDOBean).LoadToFormBeforeAdd(formPF))
                    {
                        SetBubbleEvent(false, group.ErrorDescription);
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
                    // This runs even when validation or loading throws, so an exception in the try
                    // does not leave the form frozen.
                    formPF.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form formPF = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                // After a successful add, the GroupName user data source is reset to an empty
                // string.
                formPF.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form formPF = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    formPF.Freeze(true);
                    IItemGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Group) as IItemGroup;

                    (group as UIUDOBean).LoadFromForm(formPF, true);

                    // This follows the add path, but validation goes through
                    // LoadToFormBeforeUpdate.
                    if (!(group as UIUDOBean).LoadToFormBeforeUpdate(formPF))
                    {
                        SetBubbleEvent(false, group.ErrorDescription);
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
                    formPF.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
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
            try
            {
                Form formPF = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                // Here the document is created outside the inner try, so a factory failure is
                // rethrown instead of being reported through SetBubbleEvent.
                IItemGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Group) as IItemGroup;
                try
                {
                    formPF.Freeze(true);
                    (group as UIUDOBean).LoadFromForm(formPF);
                    // If CanDelete passes, SetBubbleEvent is not called at all. If it fails, a
                    // fixed status bar message is shown and the document's ErrorDescription is
                    // passed with false.
                    if (!group.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, group.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    formPF.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form formPF = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    formPF.Freeze(true);
                    // After a load, the document reads the form and then writes back to it through
                    // LoadToFormAfterLoad.
                    IItemGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item_Group) as IItemGroup;

                    (group as UIUDOBean).LoadFromForm(formPF);
                    (group as UIUDOBean).LoadToFormAfterLoad(formPF);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    formPF.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // String.Equals is ordinal and case-sensitive, so only an exact FormTypeEx match
                // returns true. A null FormTypeEx throws, and the catch rethrows it.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
