/*
 * Checks and refreshes item phrase group forms around SAP Business One form data events. Each
 * handler finds its form, freezes redrawing, creates an IItemPhraseGroup document through the UDO
 * factory, and copies data between the form and the document. A finally block unfreezes the form
 * in every handler. The before-add, before-update and before-delete handlers copy the form into
 * the document and let it decide whether the action goes ahead. Refusals are reported through
 * SetBubbleEvent, using the document's ErrorDescription or the exception message.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The form type given here matches the string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public ItemPhrasesGroupDataEventHandler()
        {
        }

        #endregion

        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The before-handlers act on the active form and do not use businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var document =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroups) as
                        IItemPhraseGroup;
                (document as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add. The document's
                // ErrorDescription becomes the message shown.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failure while building or loading the
                // document never lets the add go through.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var document =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroups) as
                        IItemPhraseGroup;
                (document as UIUDOBean).LoadFromForm(form);

                // This handler mirrors the add handler, but it uses the document's update check.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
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

        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks up its form by the FormUID in the event.
            // There is no catch block, so exceptions reach the caller once the form is unfrozen.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);
                var document =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroups) as
                        IItemPhraseGroup;
                (document as UIUDOBean).LoadToForm(form);
                try
                {
                    // The "Load" user data source may not exist on the form yet. If it is missing,
                    // the Item lookup throws and the catch block creates it.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // The source is created as a short number of length 5, and then the same value
                    // is assigned as in the try block.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try block, so a failure here is not turned into
            // a cancelled delete.
            var document =
                Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroups) as
                    IItemPhraseGroup;

            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);

                // The handler calls SetBubbleEvent only to refuse the delete. When CanDelete is
                // true, the handler leaves the bubble state unchanged.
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

        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // After loading, the form data goes into the document and then comes back from it,
                // so the form shows the document's version of its own data.
                var document =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroups) as
                        IItemPhraseGroup;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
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

        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemPhGrp" reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
