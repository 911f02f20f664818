/*
 * Handles the add, update, delete and load data events of DORBEFEN_OIPhra forms by building a
 * fresh item phrase document from the factory and syncing it with the form. Most handlers take the
 * active form; the update-after handler looks the form up by the UID in the event instead.
 * Before-add and before-update copy the form into the document, let it validate and write back,
 * then let the event continue or block it with an error text through SetBubbleEvent. The form is
 * frozen while this runs and unfrozen in a finally block, and HandleEvent decides which events
 * reach these handlers.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// The form type named here is the same one that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    [Log]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This lookup sits outside the inner try, so a failure here skips SetBubbleEvent
                // and is rethrown by the outer catch.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase itemPhrase =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean)?.LoadFromForm(form);
                    // If the document is not a UIUDOBean, the null-conditional gives null, !null
                    // stays null, and ?? false makes the test false, so the add goes ahead. If
                    // LoadToFormBeforeAdd returns false, the test is true and the add is blocked
                    // with the document's ErrorDescription.
                    if (!(itemPhrase as UIUDOBean)?.LoadToFormBeforeAdd(form) ?? false)
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    // Any exception while building or validating blocks the add and shows its
                    // message instead of propagating.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when validation
                    // throws.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If the GroupName user data source does not exist, the exception from Item is
                // rethrown to the caller.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase itemPhrase =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as
                            IItemPhrase;
                    (itemPhrase as UIUDOBean)?.LoadFromForm(form);
                    // Follows the same null and false handling as the before-add check, but calls
                    // LoadToFormBeforeUpdate.
                    if (!(itemPhrase as UIUDOBean)?.LoadToFormBeforeUpdate(form) ?? false)
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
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
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler resolves the form from the event's FormUID rather than taking the
                // active form.
                var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // Nothing is read from the form here; a new document is only written to it
                    // with LoadToForm.
                    form.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase as
                        UIUDOBean)?.LoadToForm(form);
                    try
                    {
                        // Item throws when the Load data source is missing; the catch then creates
                        // it as a short number of size 5 and sets the value again.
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
                    // This handler has no catch that calls SetBubbleEvent, so errors reach the
                    // outer rethrow after the form is unfrozen.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure is rethrown
                // rather than turned into a blocked delete.
                IItemPhrase itemPhrase =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (itemPhrase as UIUDOBean)?.LoadFromForm(form);
                    // When CanDelete returns true, no bubble result is set here and the delete
                    // proceeds unchanged.
                    if (!itemPhrase.CanDelete())
                    {
                        // The status bar shows this message key, and the bubble text carries the
                        // document's own error description.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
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
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reading the loaded record into the document and writing it straight back
                    // lets LoadToForm refresh what the form shows.
                    IItemPhrase itemPhrase =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean)?.LoadFromForm(form);
                    (itemPhrase as UIUDOBean)?.LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    // A failure blocks the event with its message, while the finally block still
                    // unfreezes the form.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_OIPhra reach the handlers above. This must
                // stay in step with the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
