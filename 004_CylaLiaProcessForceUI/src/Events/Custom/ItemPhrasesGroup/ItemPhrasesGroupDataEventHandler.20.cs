/*
 * Handles data events for forms of type "DORBEFEN_ItemPhGrp" by creating a fresh item phrases
 * group document for each event and moving data between it and the form. Before an add or update,
 * the form's values are read into the document and checked, and a false result cancels the action
 * through SetBubbleEvent with the document's ErrorDescription. After an update or load, the
 * document writes its state back onto the form. Each add, update, delete and load handler freezes
 * the form while working and unfreezes it in a finally block; errors inside that block cancel the
 * event with the exception's message, and anything reaching the outer catch is rethrown unchanged.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The form type here is the same string HandleEvent compares against, so the two must be
    /// changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                // The form is taken as the application's active form, not looked up by
                // businessObjectInfo.FormUID as OnFormDataUpdateAfter does.
                form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    // The one object is cast both to IItemPhraseGroup, for ErrorDescription, and
                    // to UIUDOBean, for the form loading methods, so it must implement both.
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadFromForm must run first so the check sees the values the user entered; a
                    // false result cancels the add and shows the document's error text.
                    if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, document.ErrorDescription);
                    else
                        SetBubbleEvent(true);

                }
                catch (Exception ex)
                {
                    // Any exception while loading or checking cancels the add, with the
                    // exception's message as the error.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // Same pattern as the add handler, using the update check instead of the add
                    // check.
                    if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, document.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                // Here the form is found by the event's FormUID instead of the active form.
                form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                    try
                    {
                        // The "Load" user data source is set to "4"; if reading the item throws,
                        // the source is taken as missing, created as a short number of length 5,
                        // and then set.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                catch (Exception ex)
                {
                    // Errors after the update are reported through the same SetBubbleEvent call as
                    // in the before handlers.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            catch (Exception)
            {
                throw;
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;

                // The document is created outside the inner try, so a failure here skips the
                // freeze and goes to the outer catch, which rethrows.
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                try
                {
                    form.Freeze(true);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // Only a false CanDelete cancels the delete; when deletion is allowed, this
                    // handler does not call SetBubbleEvent.
                    if (!document.CanDelete())
                        SetBubbleEvent(false, document.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The form's data is read into the document and then written straight back
                    // onto the same form.
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals this string, compared case-sensitively,
            // are handled by this class.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp"));
        }
    }
}
