/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_IText, sending each event
 * through an item text document newly created by the UDO factory. Before add and update, the
 * form's values are read into that document, and its validation result decides whether the event
 * goes ahead. Before delete, its CanDelete check decides. After add, the handler empties a
 * GroupName user data source; after update and load, it writes a document back to the form. The
 * class has no fields, so no state is kept between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ItemDetails;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Functions.BaseData.Items;
using CylaLia.ProcessForce.API.Localization;
using CylaLia.ProcessForce.API.Utils;
using StatusBarTools = CylaLia.Core.UI.Tools.StatusBarTools;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it, and the finally block unfreezes it even when a step throws.
                    form.Freeze(true);
                    // If the factory returns another type, the as cast yields null, the call below
                    // throws, and the catch reports that exception's message.
                    CylaLia.ProcessForce.API.Documents.ItemText.IItemText itemDetails = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                    ((UIUDOBean)itemDetails).LoadFromForm(form);

                    // LoadFromForm must run first so the document holds the user's values. When
                    // LoadToFormBeforeAdd returns false, its ErrorDescription goes out with false;
                    // otherwise true lets the add proceed.
                    if (!((UIUDOBean)itemDetails).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, itemDetails.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or validating ends the event with false and the
                    // exception text instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // Item is used here without a fallback, so the active form must already define the
                // GroupName data source.
                form.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemText.IItemText itemDetails = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                    ((UIUDOBean)itemDetails).LoadFromForm(form);

                    // Same flow as the add check, but validation runs through
                    // LoadToFormBeforeUpdate.
                    if (!((UIUDOBean)itemDetails).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, itemDetails.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID
                // instead of taking the active form.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // There is no inner catch here, so a failure propagates to the caller once the
                    // finally block has unfrozen the form.
                    form.Freeze(true);

                    ((UIUDOBean)(CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText)).LoadToForm(form);

                    // Setting Load to 4 throws when the form has no Load data source. The catch
                    // then adds it as a short number of length 5 and sets the value again.
                    try { form.DataSources.UserDataSources.Item("Load").Value = "4"; }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally {  form.Freeze(false); }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure goes to the
                // outer catch and is rethrown rather than reported as a refusal.
                CylaLia.ProcessForce.API.Documents.ItemText.IItemText itemDetails = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)itemDetails).LoadFromForm(form);
                    // CanDelete decides based on the values read from the form; when it returns
                    // true, SetBubbleEvent is not called at all.
                    if (!((IUDOBean)itemDetails).CanDelete())
                    {
                        // The status bar shows a message by this localization key, while the
                        // bubble event carries the document's own ErrorDescription.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, ((IUDOBean)itemDetails).ErrorDescription);
                    }
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally { form.Freeze(false); }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The loaded record is read into a new document and written straight back to
                    // the form with LoadToForm.
                    CylaLia.ProcessForce.API.Documents.ItemText.IItemText itemDetails = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                    ((UIUDOBean)itemDetails).LoadFromForm(form);
                    ((UIUDOBean)itemDetails).LoadToForm(form);
                }
                catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
                finally { form.Freeze(false); }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Equals is an exact, case-sensitive match, so a differently cased form type returns
        /// false, and a null FormTypeEx throws and is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_IText" are handled, matching the type named in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch (Exception) { throw; }
        }
    }

}
