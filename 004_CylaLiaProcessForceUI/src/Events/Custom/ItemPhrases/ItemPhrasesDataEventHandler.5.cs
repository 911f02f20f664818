/*
 * Checks and refreshes item phrase forms around SAP Business One form data events: add, update,
 * delete and load. Each handler asks the factory for a new, empty item phrase document and uses it
 * as a UIUDOBean. It either fills the document from the form and checks it, or writes the
 * document's values back onto the form. The before-handlers cancel the action with
 * SetBubbleEvent(false, message) when a check fails or an exception is thrown. The form stays
 * frozen while this work runs, and a finally block unfreezes it. HandleEvent limits all of this to
 * one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases 
{
    /// <summary>
    /// Registers the handler for form type DORBEFEN_OIPhra, the same string HandleEvent compares
    /// against, so the two must be changed together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
            : base()
        {

        }

        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is taken to be the form being added; the update-after handler
                // looks the form up by businessObjectInfo.FormUID instead.
                Form SAPForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while the bean reads and writes its
                    // fields; the finally block unfreezes it on every exit, including the early
                    // return.
                    SAPForm.Freeze(true);

                    // A new document is created for each event, so nothing carries over between
                    // events; if the cast gives null, the NullReferenceException that follows is
                    // caught below and cancels the add.
                    IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(SAPForm);
                    
                    // A false result means the data was rejected; the reason is read from
                    // ErrorDescription and passed along with the cancelled event.
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(SAPForm))
                    {
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {                    
                    // Any exception during loading or checking cancels the add and shows its
                    // message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                   SAPForm.Freeze(false);
                }
            }
            catch
            {
                // Only failures outside the inner try reach this point, such as reading the active
                // form, and they are rethrown unchanged.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the GroupName user data source once the add has finished; Item throws if
                // the form has no such data source.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch
            {
                throw;

            }

        }
        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form SAPForm = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    SAPForm.Freeze(true);

                    IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(SAPForm);

                    // Same flow as the add check, but using the update check.
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(SAPForm))
                    {
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form SAPForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    SAPForm.Freeze(true);

                    // Only LoadToForm is called here, so the document's values are written to the
                    // form without reading the form first.
                    IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadToForm(SAPForm);
                    try
                    {
                        // Item throws when the Load data source is missing; the catch then adds it
                        // as a short number of size 5. Either way the value ends up as "4".
                        SAPForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        SAPForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        SAPForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                catch
                {
                    // Unlike the before-handlers, exceptions here are not turned into a cancelled
                    // event; they propagate to the caller.
                    throw;
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form SAPForm = ConnectionHolder.Application.Forms.ActiveForm;
                IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;

                try
                {
                    SAPForm.Freeze(true);
                    (itemPhrase as UIUDOBean).LoadFromForm(SAPForm);
                    // When CanDelete returns false, a status bar message is shown by its key and
                    // the delete is cancelled with the document's ErrorDescription.
                    if (!itemPhrase.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemPhrase.ErrorDescription);
                        return;
                    }
                }
                catch (Exception ex)
                {                    
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form SAPForm = ConnectionHolder.Application.Forms.ActiveForm;
                
                try
                {
                    SAPForm.Freeze(true);
                    // The document reads the loaded form and then writes its values straight back,
                    // so the form is refreshed from the data it just loaded.
                    IItemPhrase itemPhrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;

                    (itemPhrase as UIUDOBean).LoadFromForm(SAPForm);
                    (itemPhrase as UIUDOBean).LoadToForm(SAPForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_OIPhra are handled. This is the same type named in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch
            {
                throw;
            }
        }
    }
}
