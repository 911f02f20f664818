/*
 * Validates item-phrase form data and refreshes the form around add, update, delete and load
 * events. Before add and update, it builds an item-phrase document from the active form and
 * reports the outcome through SetBubbleEvent. Before delete, it blocks removal when the document's
 * CanDelete returns false. After add, it clears a user data source, and after update and load it
 * writes document data back to the form. Most handlers freeze the form while working and unfreeze
 * it in a finally block, so an error never leaves it frozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The document is created with an empty key and is filled from the form by
                    // LoadFromForm before LoadToFormBeforeAdd checks it.
                    var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIPhrase) as IItemPhrase;
                    (t as UIUDOBean).LoadFromForm(form);
                    // A false result reports failure with the document's ErrorDescription; a true
                    // result explicitly reports success.
                    if (!(t as UIUDOBean).LoadToFormBeforeAdd(form))
                        base.SetBubbleEvent(false, t.ErrorDescription);
                    else
                        base.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception from creating or loading the document becomes a failed event
                    // carrying its message, instead of propagating.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only errors outside the inner try reach this point, such as reading ActiveForm
                // or unfreezing; they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the "GroupName" user data source on the active form is reset to an
                // empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIPhrase) as IItemPhrase;
                    (t as UIUDOBean).LoadFromForm(form);
                    // Same flow as the add handler, but LoadToFormBeforeUpdate decides the result.
                    if (!(t as UIUDOBean).LoadToFormBeforeUpdate(form))
                        base.SetBubbleEvent(false, t.ErrorDescription);
                    else
                        base.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
            try
            {
                // This handler finds the form by FormUID from the event rather than using
                // ActiveForm.
                var sboForm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    sboForm.Freeze(true);
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIPhrase) as IItemPhrase as UIUDOBean).LoadToForm(sboForm);
                    try
                    {
                        // If reading the "Load" data source throws, the catch adds it as a short
                        // number of size 5 and then sets the same value.
                        sboForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        sboForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        sboForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // There is no inner catch here, so errors from LoadToForm pass through this
                    // unfreeze to the outer rethrow.
                    sboForm.Freeze(false);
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
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory exception is rethrown
                // rather than failing the event.
                var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (t as UIUDOBean).LoadFromForm(form);

                    // When deletion is refused, a status bar message is shown by its key and the
                    // event fails; when allowed, SetBubbleEvent is not called.
                    if (!t.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        base.SetBubbleEvent(false, t.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The form's data is read into the document and then written back through
                    // LoadToForm.
                    var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIPhrase) as IItemPhrase;
                    (t as UIUDOBean).LoadFromForm(form);
                    (t as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
            // Only forms of type DORBEFEN_OIPhra are handled; this must match the EnableEvent
            // attribute value or the handlers will never run.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
