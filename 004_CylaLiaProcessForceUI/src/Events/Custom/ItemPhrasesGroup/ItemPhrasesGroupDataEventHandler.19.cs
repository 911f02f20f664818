/*
 * Checks and refreshes item phrase group forms around SAP Business One data events. Each handler
 * gets the form, freezes it, creates a new item phrase group document through UdoFactoryClass, and
 * usually copies the form values into it with LoadFromForm before acting. Before add, update and
 * delete, a check on the document decides whether the event goes on, and a refusal or exception
 * cancels it through SetBubbleEvent with a message. After load and update, the document writes
 * values back into the form with LoadToForm. Each handler unfreezes the form in a finally block,
 * so the form is unfrozen even when a step throws.
 */
using System;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The form type given here is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }
        #region Events

        /// <summary>
        /// Runs before a record is added. The document is filled from the active form, and then
        /// LoadToFormBeforeAdd reports whether the add may go on. On false, the event is cancelled
        /// with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A new document is created on each call, and the handler itself holds no fields.
                // An empty string is passed as the factory's first argument.
                var obj = (IItemPhraseGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.e_ItemPhraseGroup);
                ((UIUDOBean)obj).LoadFromForm(form);
                if (!((UIUDOBean)obj).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, ((IUDOBean)obj).ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }

            }
            catch (Exception e)
            {
                // Any exception, including a failed cast of the factory result, cancels the add
                // and shows the exception message.
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Same flow as the add path, but LoadToFormBeforeUpdate decides whether the update goes
        /// on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var obj = (IItemPhraseGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.e_ItemPhraseGroup);
                ((UIUDOBean)obj).LoadFromForm(form);
                if (!((UIUDOBean)obj).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, ((IUDOBean)obj).ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }

            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Looks up the form by the event's FormUID instead of taking the active form. A fresh
        /// document writes into the form with LoadToForm, and no values are read from the form
        /// first. There is no catch block, so an exception propagates after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.e_ItemPhraseGroup)).LoadToForm(form);
                try
                {
                    // If the Load user data source does not exist yet, Item throws. The catch
                    // block then creates it as a short number of size 5 and sets the value again.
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
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try block, so an exception from the factory or
            // the cast is not turned into a cancelled event.
            var obj = (IItemPhraseGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.e_ItemPhraseGroup);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)obj).LoadFromForm(form);
                // The bubble flag is set only when CanDelete refuses. Otherwise this handler
                // leaves it untouched.
                if (!((IUDOBean)obj).CanDelete())
                {
                    this.SetBubbleEvent(false, ((IUDOBean)obj).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Reads the loaded form into the document and writes it back with LoadToForm. An exception
        /// marks the event not to bubble.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var obj = (IItemPhraseGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.e_ItemPhraseGroup);
                ((UIUDOBean)obj).LoadFromForm(form);
                ((UIUDOBean)obj).LoadToForm(form);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx matches this string exactly are handled, and
            // string.Equals compares case-sensitively.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
        #endregion
    }
}
