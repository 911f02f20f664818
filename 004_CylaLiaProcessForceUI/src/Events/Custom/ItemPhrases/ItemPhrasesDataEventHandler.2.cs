/*
 * Handles SAP Business One data events for item phrase forms ("DORBEFEN_OIPhra") by passing form
 * contents through an item phrase document object that UdoFactoryClass creates fresh for each
 * event. Before add, update and delete, the form is read into the object and checked, and a failed
 * check or an exception cancels the action through SetBubbleEvent(false, ...) with the error text.
 * After load and update, the object writes values back into the form. Each handler freezes the
 * form while it works and unfreezes it in a finally block, so an exception does not leave the form
 * frozen. HandleEvent decides which events reach these handlers.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {
        }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The target form is whatever form is currently active, whereas
                // OnFormDataUpdateAfter looks its form up by businessObjectInfo.FormUID.
                var activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    // A new object is built with an empty first argument, so no state carries over
                    // from earlier events.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    // The object first reads the form's fields, then runs its pre-add step against
                    // the same form. A false result cancels the add with the object's
                    // ErrorDescription, and a true result lets it proceed.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception from loading or validation cancels the add and shows the
                    // exception message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }

            catch (Exception ex)
            {
                // Only failures outside the inner block reach this rethrow, such as getting the
                // active form or unfreezing it.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the "GroupName" user data source is cleared. There is no fallback
                // that creates it, unlike the "Load" handling in OnFormDataUpdateAfter.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    // This follows the same pattern as the add check but calls the update-specific
                    // step.
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);


                try
                {
                    // The object writes its values into the form without first reading from it,
                    // because LoadFromForm is not called here.
                    activeForm.Freeze(true);
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase as UIUDOBean).LoadToForm(activeForm);


                    try
                    {
                        // If "Load" does not exist, Item throws and the catch creates it as a
                        // short number of length 5 before setting it. The first update on a form
                        // therefore creates the source, and later updates only overwrite it. This
                        // inner block has no catch of its own, so any failure goes to the outer
                        // rethrow rather than to SetBubbleEvent.
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                // The object is created outside the inner try, so a factory failure is rethrown
                // instead of cancelling the delete.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                try
                {
                    activeForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    // When CanDelete is true, SetBubbleEvent is not called and the event keeps its
                    // default outcome. When it is false, a status bar message is shown and the
                    // delete is cancelled.
                    if (udo.CanDelete() == false)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, udo.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);

                    // Values are read from the form and written straight back through the same
                    // object.
                    IItemPhrase udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    (udo as UIUDOBean).LoadToForm(activeForm);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_OIPhra" are handled; the comparison is
                // case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }

            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
