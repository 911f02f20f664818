/*
 * Handles the data events of the item group form. Before an add or update, it builds a new
 * item-group document from the active form and lets that document check and write back to the
 * form, cancelling the action with the document's error text when the check fails. Before a
 * delete, it refuses when the document reports the group cannot be deleted. After a load, it
 * pushes document data into the form, and after an add it clears the GroupName field. Every
 * handler that touches the form freezes it first and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The attribute carries the same form-type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a fresh document with LoadFromForm(activeForm, true), then calls
        /// LoadToFormBeforeAdd. A false result cancels the add with the document's
        /// ErrorDescription, and a true result lets it continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm =
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezes the form while the document reads and writes it. The finally block
                    // below unfreezes it even when a step throws.
                    activeForm.Freeze(true);
                    IItemGroup economicGroup =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (economicGroup as UIUDOBean).LoadFromForm(activeForm, true);
                    if (!(economicGroup as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        SetBubbleEvent(false, economicGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the work cancels the event with the exception message
                    // instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Errors raised before the inner try, such as reading ActiveForm, reach this catch
                // and go back to the caller.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm =
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // After the add has gone through, the GroupName user data source is reset to an
                // empty string.
                activeForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the add path, except that LoadToFormBeforeUpdate decides
        /// whether the update may go ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm =
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    IItemGroup economicGroup =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (economicGroup as UIUDOBean).LoadFromForm(activeForm, true);
                    if (!(economicGroup as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, economicGroup.ErrorDescription);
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
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm =
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a failure here is rethrown
                // rather than turned into a cancelled event.
                IItemGroup economicGroup =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                try
                {
                    activeForm.Freeze(true);

                    (economicGroup as UIUDOBean).LoadFromForm(activeForm);
                    // When CanDelete returns false, a status-bar message named by a resource key
                    // is shown and the delete is cancelled. When it returns true, this method
                    // leaves the bubble state unset.
                    if (!(economicGroup).CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, economicGroup.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded form into a new document, then LoadToFormAfterLoad writes derived data
        /// back into the form. Any exception cancels the event with its message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm =
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    IItemGroup capacityGroup =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (capacityGroup as UIUDOBean).LoadFromForm(activeForm);
                    (capacityGroup as UIUDOBean).LoadToFormAfterLoad(activeForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Routes data events to this handler only when the form type is exactly "DORBEFEN_OIGroup"
        /// (case-sensitive); other forms are ignored. A null FormTypeEx throws and is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // String.Equals compares ordinally, so "dorbefen_oigroup" would not match and the
                // event would be ignored.
                var handled = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
                return handled;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
