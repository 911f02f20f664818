/*
 * Handles data events of SAPbouiCOM forms whose type is "DORBEFEN_OIPhra". Each before-handler
 * builds a new item phrase document through the UDO factory, fills it from the form and, through
 * SetBubbleEvent, lets the document's result allow or cancel the add, update or delete. The
 * after-handlers and the load handler write document data back into the form or reset user data
 * sources. Each handler except OnFormDataAddAfter freezes the form while it works and unfreezes it
 * in a finally block. HandleEvent decides which forms reach these handlers.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetail;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the currently active form, not the form named by
                // businessObjectInfo.FormUID, so the event's form must be the active one.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the document reads the form; the finally block
                    // unfreezes it even when loading throws.
                    form.Freeze(true);
                    // The document is created with an empty key and gets its data only from the
                    // form on the next line; if the cast yields null, the next line throws and the
                    // catch below cancels the add.
                    IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);

                    // A false result cancels the add and shows the document's ErrorDescription;
                    // true lets the add go ahead.
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }

                catch (System.Exception exc)
                {
                    // Any failure while loading cancels the add with the exception message instead
                    // of propagating.
                    SetBubbleEvent(false, exc.Message);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {

                // Only failures in reading the active form or in Freeze(false) reach this rethrow.
                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the "GroupName" user data source after a successful add; if that source
                // is missing, Item throws and the exception is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";

            }

            catch (System.Exception)
            {
                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);

                    // Same flow as the add handler, but the document's update check decides
                    // whether the update proceeds.
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }

                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);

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

        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID.
                SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // If setting "Load" fails for any reason, the catch assumes the source is
                        // missing, adds it as a short number of size 5 and sets "4" again.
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

            catch (System.Exception)
            {

                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Created outside the inner try, so a factory failure goes to the outer rethrow
                // rather than to SetBubbleEvent.
                IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;

                try
                {
                    form.Freeze(true);
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    // When deletion is refused, a status bar message is shown by key and the
                    // delete is cancelled; when it is allowed, SetBubbleEvent is not called at
                    // all.
                    if (!itemPhrase.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                        // The return still runs the finally block, so the form is unfrozen.
                        return;
                    }
                }

                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reads the loaded record from the form into the document, then writes the
                    // document back to refresh the form.
                    var iphrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;

                    (iphrase as UIUDOBean).LoadFromForm(form);

                    (iphrase as UIUDOBean).LoadToForm(form);
                }

                catch (System.Exception exc)
                {
                    // A failure here calls SetBubbleEvent(false) even though the load has already
                    // happened.
                    SetBubbleEvent(false, exc.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Equals is case-sensitive; a null FormTypeEx throws and is rethrown.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log(AttributePriority = 1)]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events are handled only for forms whose type is "DORBEFEN_OIPhra"; all other forms
                // are ignored.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch
            {
                throw;
            }
        }
    }
}
