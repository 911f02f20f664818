/*
 * Handles data events for the item phrase group form on add, update, delete and load. Each handler
 * freezes a form, builds a new phrase group document through UdoFactoryClass, and moves data
 * between that document and the form. LoadFromForm reads the form into the document, while
 * LoadToForm and its before-add and before-update variants write back or check. Before-events
 * report their outcome, with a message on failure, through SetBubbleEvent. Every freeze is undone
 * in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using SAPbouiCOM;

    /// <summary>
    /// The form type string here matches the one HandleEvent compares against, so the two must
    /// change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a new document, then calls LoadToFormBeforeAdd. A false result sends
        /// false and the document's ErrorDescription to SetBubbleEvent; otherwise true is sent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written.
                    // The finally block unfreezes it even when an exception is thrown.
                    activeForm.Freeze(true);

                    // If the factory result is not an IItemPhraseGroup, the cast yields null. The
                    // next call then throws, and the catch reports that exception's message.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.iiPhraseGroup) as IItemPhraseGroup;

                    (doc as UIUDOBean).LoadFromForm(activeForm);

                    if (!(doc as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        this.SetBubbleEvent(false, doc.ErrorDescription);
                    }
                    else
                    {
                       this.SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the add handler, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);

                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.iiPhraseGroup) as IItemPhraseGroup;
                    (doc as UIUDOBean).LoadFromForm(activeForm);

                    if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        this.SetBubbleEvent(false, doc.ErrorDescription);
                    }
                    else
                    {
                        this.SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler looks the form up by the event's FormUID rather than taking the active
        /// form. It has no inner catch, so exceptions from loading reach the caller after the form
        /// is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    activeForm.Freeze(true);

                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.iiPhraseGroup) as IItemPhraseGroup;
                    (doc as UIUDOBean).LoadToForm(activeForm);

                    try
                    {
                        // Sets the "Load" user data source to "4". If the lookup throws because
                        // the form has no such source yet, the catch creates it as a short number
                        // of size 5 and sets the same value.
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the freeze and the inner try. A factory exception
                // here therefore bypasses the inner catch and goes straight to the outer rethrow.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.iiPhraseGroup) as IItemPhraseGroup;
                try
                {
                    activeForm.Freeze(true);

                    (doc as UIUDOBean).LoadFromForm(activeForm);
                    // SetBubbleEvent is called only on a failed CanDelete or an exception. When
                    // deletion is allowed, nothing is set here.
                    if (!doc.CanDelete())
                    {
                        this.SetBubbleEvent(false, doc.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded values into a new document, then passes that same document to
        /// LoadToForm. Exceptions are still reported through SetBubbleEvent although this is an
        /// after-event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.iiPhraseGroup) as IItemPhraseGroup;

                    (doc as UIUDOBean).LoadFromForm(activeForm);
                    (doc as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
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
                // Only forms of type "DORBEFEN_ItemPhGrp" are handled here; other forms are skipped.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
