/*
 * Checks and syncs item phrase documents on the DORBEFEN_OIPhra form during SAP Business One form
 * data events. Before add, update or delete, a new item phrase document is filled from the form
 * and checked, and a failed check cancels the action through SetBubbleEvent with the document's
 * error text. After an update or a load, the document writes data back into the form. Most
 * handlers freeze the form while they work and unfreeze it in a finally block. The before-handlers
 * and the load handler turn exceptions into a cancelled event, while OnFormDataUpdateAfter lets
 * them propagate.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Utils;
    using CylaLia.ProcessForce.API.Documents.ItemPhrase;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form comes from ActiveForm, not from businessObjectInfo.FormUID as in
                // OnFormDataUpdateAfter, so the event's form must be the one in front.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A new document with an empty key is filled from the form's current values.
                    // If LoadToFormBeforeAdd returns false, the add is cancelled with the
                    // document's ErrorDescription.
                    IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // An exception while loading or checking cancels the add instead of
                    // propagating, and its message goes to SetBubbleEvent.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading or
                    // checking throws.
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Only failures outside the inner try reach here, such as reading ActiveForm or
                // unfreezing, and they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the GroupName user data source on the active form is reset to an
                // empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase;

                    (itemPhrase as UIUDOBean).LoadFromForm(form);

                    // Same flow as the add check, but LoadToFormBeforeUpdate decides whether the
                    // update may proceed.
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);

                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Here the form is looked up by the event's FormUID rather than taken as the
                // active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the Load data source does not exist yet. The catch then
                        // adds it as a short number of size 5 and sets it to "4".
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
                    // There is no inner catch here, so after unfreezing, any error is rethrown by
                    // the outer catch rather than cancelling the event.
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IItemPhrase ipItemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (ipItemPhrase as UIUDOBean).LoadFromForm(form);

                    // Only a failed CanDelete calls SetBubbleEvent. When the check passes, this
                    // handler makes no SetBubbleEvent call at all.
                    if (ipItemPhrase.CanDelete() != true)
                    {
                        // A status bar message is shown by key first, and then the delete is
                        // cancelled with the document's ErrorDescription.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, ipItemPhrase.ErrorDescription);
                    }


                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The document reads the form and then writes back into that same form.
                    IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    (itemPhrase as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Exceptions during the load are reported through SetBubbleEvent with their
                    // message rather than thrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The handler reacts only to events from the DORBEFEN_OIPhra form type, matching the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is an exact, case-sensitive comparison, and a null FormTypeEx would throw.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }


    }
}
