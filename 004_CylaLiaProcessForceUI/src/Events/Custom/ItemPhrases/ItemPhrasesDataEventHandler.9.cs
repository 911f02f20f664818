/*
 * Handles the SAP Business One UI data events (add, update, delete and load) for the item-phrase
 * form by creating a new item-phrase UDO bean for each event and moving data between that bean and
 * the form. The before-add and before-update handlers copy the form into the bean and ask it to
 * validate. They cancel the event through SetBubbleEvent(false, message) when validation fails or
 * throws. The after-update and after-load handlers refill the form from the bean, while the
 * after-add handler only resets a user data source. Every handler except after-add freezes the
 * form and unfreezes it in finally, so it is redrawn once.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// Handles data events for forms of type DORBEFEN_OIPhra; HandleEvent repeats the same type check
    /// per event.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {

        }
        /// <summary>
        /// Copies the form values into a new bean, and LoadToFormBeforeAdd decides whether the add
        /// goes ahead; false cancels it with the bean's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemPhrase itemPhrase = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFC_ItemPhrase) as IItemPhrase;
                ((itemPhrase as API.Core.UIUDOBean)).LoadFromForm(form);


                if (!((itemPhrase as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, ((IUDOBean)itemPhrase).ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                // An exception from the factory, the bean or the form also cancels the add and
                // reports the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After the add completes, clears the "GroupName" user data source on the active form so
        /// that value does not carry over.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Follows the same steps as the before-add handler, but the decision comes from
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemPhrase itemPhrase = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFC_ItemPhrase) as IItemPhrase;
                ((itemPhrase as API.Core.UIUDOBean)).LoadFromForm(form);


                if (!((itemPhrase as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, ((IUDOBean)itemPhrase).ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            // Finds the form by the event's FormUID, unlike the other handlers, which use the
            // active form.
            form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // This handler has no catch, so an exception still unfreezes the form but then
                // reaches the caller.
                form.Freeze(true);

                IItemPhrase itemPhrase = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFC_ItemPhrase) as IItemPhrase;
                ((itemPhrase as API.Core.UIUDOBean)).LoadToForm(form);

                try
                {
                    // Item throws when "Load" does not exist yet. The catch then adds it as a
                    // short number of size 5 and repeats the assignment.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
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

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The bean is created outside the try, so a factory failure here is not turned into a
            // cancelled delete.
            IItemPhrase itemPhrase = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFC_ItemPhrase) as IItemPhrase;
            try
            {
                form.Freeze(true);
                ((itemPhrase as API.Core.UIUDOBean)).LoadFromForm(form);

                // When CanDelete returns false, a localized status-bar message is shown and the
                // delete is cancelled; when it returns true, no bubble decision is set here.
                if (!((IUDOBean)itemPhrase).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, ((IUDOBean)itemPhrase).ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                // Round-trips the values form to bean to form, so whatever LoadToForm derives is
                // written back after the record loads.
                IItemPhrase itemPhrase = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PFC_ItemPhrase) as IItemPhrase;
                ((itemPhrase as API.Core.UIUDOBean)).LoadFromForm(form);
                ((itemPhrase as API.Core.UIUDOBean)).LoadToForm(form);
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

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Compares FormTypeEx with an ordinal, case-sensitive check, so only that exact form
            // type reaches the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
