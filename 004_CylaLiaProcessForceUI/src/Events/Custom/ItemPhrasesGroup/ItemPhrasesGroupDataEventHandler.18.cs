/*
 * Handles form data events for one form type by way of an item phrase group document. Before add
 * and update, it reads the document from the active form, lets it check and write back, and
 * cancels the event with the document's error message if that fails. Before delete, it cancels
 * unless the document allows deletion. After load and update, it writes the document back onto the
 * form. Each handler freezes the form while it works and unfreezes it in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// HandleEvent reads this name back, so changing it changes which form type the handler
    /// accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                // The document is created with an empty key and gets its data from the form in the
                // next call.
                IItemPhraseGroup itemPhraseGroupDocument = (IItemPhraseGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup);
                ((UIUDOBean)itemPhraseGroupDocument).LoadFromForm(form);

                // A false result cancels the add and shows ErrorDescription as the reason. A true
                // result lets the add go ahead.
                if (!((UIUDOBean)itemPhraseGroupDocument).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemPhraseGroupDocument.ErrorDescription);
                else SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception cancels the add with the exception's message instead of letting it
                // propagate.
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemPhraseGroup itemPhraseGroupDocument = (IItemPhraseGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup);
                ((UIUDOBean)itemPhraseGroupDocument).LoadFromForm(form);

                // Same pattern as the add path, using the update check.
                if (!((UIUDOBean)itemPhraseGroupDocument).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itemPhraseGroupDocument.ErrorDescription);
                else SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the event's FormUID rather than from the active form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // The document is written onto the form without first being read from it.
                IItemPhraseGroup document = (IItemPhraseGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup);
                ((UIUDOBean)document).LoadToForm(form);

                try
                {
                    // Item throws if the "Load" user data source is missing. The catch then adds
                    // it as a short number of size 5 and sets it.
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
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so the catch below covers only the loading and the delete
            // check.
            IItemPhraseGroup itemPhraseGroupDocument = (IItemPhraseGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup);
            try
            {
                form.Freeze(true);

                ((UIUDOBean)itemPhraseGroupDocument).LoadFromForm(form);

                // When CanDelete is true, no bubble value is set, so the delete proceeds as the
                // base class defaults.
                if (!((IUDOBean)itemPhraseGroupDocument).CanDelete())
                    SetBubbleEvent(false, ((IUDOBean)itemPhraseGroupDocument).ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reads from the form and writes straight back, so the document can refresh the
                // fields it derives.
                API.Documents.ItemPhraseGroup.IItemPhraseGroup itemPhraseGroupDocument = (API.Documents.ItemPhraseGroup.IItemPhraseGroup)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup);
                ((UIUDOBean)itemPhraseGroupDocument).LoadFromForm(form);
                ((UIUDOBean)itemPhraseGroupDocument).LoadToForm(form);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // First throws if the attribute is missing. For example, FormTypeEx
            // "DORBEFEN_ItemPhGrp" returns true, while a value differing only in letter case
            // returns false.
            return businessObjectInfo.FormTypeEx.Equals(this.GetType().GetTypeInfo().GetCustomAttributes(typeof(EnableEventAttribute), true).Cast<EnableEventAttribute>().First().EventTypeName);
        }
    }
}
