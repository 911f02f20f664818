/*
 * Checks and refreshes item phrase group documents during SAP Business One form data events. Each
 * handler gets a new document from the factory and usually fills it from the form. The document's
 * result then lets the event go ahead, or SetBubbleEvent cancels it with an error message. The
 * form is frozen while this runs and unfrozen in finally, so a thrown exception cannot leave it
 * frozen. HandleEvent limits these handlers to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;

    using SAPbouiCOM;

    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using PBusinessObjectInfo = CylaLia.Core.UI.Events.PBusinessObjectInfo;

    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var doc =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result cancels the add and shows the document's ErrorDescription, while
                // true lets the add go ahead.
                if (!(doc as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception while reading or checking the form also cancels the add, with the
                // exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
               form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as
                    IItemPhraseGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                
                // Works the same way as the add check, but through the update-specific check.
                if (!(doc as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, doc.ErrorDescription);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This form is found by the event's FormUID, not taken from the active form. With no
            // catch here, an exception still unfreezes the form but then leaves the method.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                // The new document is written to the form without first being loaded from it.
                form.Freeze(true);
                (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup as API.Core.UIUDOBean)
                    .LoadToForm(form);

                try
                {
                    // Sets the "Load" user data source to "4". If Item throws, the source is
                    // created as a short number of size 5 and then set.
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so a factory exception here is not
            // caught and no freeze has happened yet.
            var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;

            try
            {
                form.Freeze(true);
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called, so the event keeps
                // its current bubble state.
                if (!doc.CanDelete())
                    SetBubbleEvent(false, doc.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Fills the document from the newly loaded form and then writes it back, so the
                // form shows the document's view of the record.
                var doc =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                (doc as API.Core.UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A case-sensitive comparison; a null FormTypeEx would throw instead of returning
            // false.
            bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
            return result;
        }
    }
}
