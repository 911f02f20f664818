/*
 * Handles SAP Business One data events for forms of type DORBEFEN_OIPhra by building an item
 * phrase document from the form's current contents and acting on it. Before add or update, the
 * document's LoadToFormBeforeAdd or LoadToFormBeforeUpdate result decides whether SetBubbleEvent
 * gets true or false with the document's error text. After load and update, the document is read
 * from the form and written back with LoadToForm. Before delete, CanDelete is checked, and after a
 * successful add the GroupName user data source is cleared. Handlers freeze the form while working
 * and unfreeze it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events.Filters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// The form type given here matches the string HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    [Log]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the active form, not from businessObjectInfo.FormUID as in
                // the after-add and after-update handlers.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // If the factory result is not an IItemPhrase, the cast yields null and the
                    // next call throws, which the inner catch turns into SetBubbleEvent(false,
                    // message).
                    IItemPhrase newDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                    newDocument.LoadFromForm(form);
                    // Validation happens on the document read from the form; a false result sends
                    // the document's ErrorDescription through SetBubbleEvent.
                    if (!newDocument.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, newDocument.ErrorDescription);
                        return;
                    }
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception Ex)
                {
                    SetBubbleEvent(false, Ex.Message);
                    return;
                }
                finally
                {
                    // Runs on both return paths and after a caught exception, so the form is never
                    // left frozen by this method.
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                // Reached only by exceptions thrown outside the inner try, such as reading the
                // active form.
                throw;
                //Logging handled by PostSharp.
            }
        }
        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The GroupName reset below happens only when the add succeeded.
                if (!businessObjectInfo.ActionSuccess)
                {
                    return;
                }
                // Resets the GroupName user data source to an empty string on the form that raised
                // the event.
                GetApplication().Forms.Item(businessObjectInfo.FormUID).DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception Ex)
            {
                throw;
                //Logging handled by PostSharp.
            }
        }

        /// <summary>
        /// Zdarzenie (Update dokumentu)
        /// </summary>
        /// <param name="businessObjectInfo">Informacje o zdarzeniu</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemPhrase newDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                    newDocument.LoadFromForm(form);
                    // Same flow as the before-add handler, but it uses the update check
                    // LoadToFormBeforeUpdate.
                    if (!newDocument.LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, newDocument.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception Ex)
                {
                    SetBubbleEvent(false, Ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
                //Logging handled by PostSharp.
            }
        }

        /// <summary>
        /// There is no inner catch here, so any exception reaches the outer rethrow once the
        /// finally block has unfrozen the form. ActionSuccess is not checked before reloading.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    IItemPhrase newDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                    newDocument.LoadFromForm(form);
                    newDocument.LoadToForm(form);


                    try
                    {
                        // Item throws when the Load data source does not exist. The catch then
                        // adds it as a short number of size 5 and sets the same value "4".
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
            catch (Exception Ex)
            {
                throw;
                //Logging handled by PostSharp.
            }
        }
        /// <summary>
        /// Zdarzenie (Usunięcie dokumentu)
        /// </summary>
        /// <param name="businessObjectInfo">Informacje o zdarzeniu</param>

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory exception goes to
                // the outer rethrow instead of SetBubbleEvent.
                IItemPhrase currentDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    currentDocument.LoadFromForm(form);
                    // When CanDelete is false, the user sees a status bar message with this
                    // resource key and SetBubbleEvent gets the document's error. When it is true,
                    // SetBubbleEvent is not called at all, unlike the add and update paths.
                    if (!currentDocument.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, currentDocument.ErrorDescription);
                    }
                    return;
                }
                catch (Exception Ex)
                {
                    SetBubbleEvent(false, Ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception Ex)
            {
                throw;
                //Logging handled by PostSharp.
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
                    IItemPhrase newDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                    newDocument.LoadFromForm(form);
                    // The data just read from the form is written back into it, as in the
                    // after-update handler, but without setting Load.
                    newDocument.LoadToForm(form);

                }
                catch (Exception Ex)
                {
                    SetBubbleEvent(false, Ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
                //Logging handled by PostSharp.
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler only acts on events from forms of type DORBEFEN_OIPhra. Events from
                // any other form type are ignored.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch (Exception Ex)
            {
                throw;
                //Logging handled by PostSharp.
            }

        }
    }
}
