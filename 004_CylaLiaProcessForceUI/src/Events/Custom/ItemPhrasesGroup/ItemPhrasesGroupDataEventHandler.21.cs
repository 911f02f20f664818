/*
 * Validates and refreshes the item phrase group form in SAP Business One UI data events. The add,
 * update and delete "before" handlers build a blank item phrase group object from the factory,
 * fill it from the form and, on a failed check or an exception, veto the event with
 * SetBubbleEvent(false, message). The update and load "after" handlers push the object's state
 * back into the form. Every handler freezes the form and unfreezes it in a finally block, so
 * redrawing resumes even when an exception is raised.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Extensions;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The attribute and HandleEvent both read FormTypeEx, so changing the constant changes both
    /// the registration and the filter.
    /// </summary>
    [EnableEvent(FormTypeEx)]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        private const string FormTypeEx = "DORBEFEN_ItemPhGrp";

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplication = ConnectionHolder.Application;
            // The form is taken from the active form here, unlike OnFormDataUpdateAfter, which
            // looks it up by businessObjectInfo.FormUID.
            var form = uiApplication.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // The object starts blank, and LoadFromForm must run before LoadToFormBeforeAdd so
                // that the check sees the values the user entered.
                var uiUdoBean = Api.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                ((UIUDOBean)uiUdoBean).LoadFromForm(form);
                // A false result vetoes the add and shows the object's ErrorDescription; true lets
                // the add go on.
                if (!((UIUDOBean)uiUdoBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, uiUdoBean.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                // Any exception also vetoes the add, and the exception message is shown instead.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplication = ConnectionHolder.Application;
            var form = uiApplication.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var uiUdoBean = Api.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                ((UIUDOBean)uiUdoBean).LoadFromForm(form);
                // Uses the same sequence as the add handler, but the check is
                // LoadToFormBeforeUpdate.
                if (!((UIUDOBean)uiUdoBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, uiUdoBean.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by the event's FormUID, not taken from the active form.
            var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var itemPhraseGroup = Api.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                ((UIUDOBean)itemPhraseGroup).LoadToForm(form);
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // If reading the Load source throws, it is created as a short number of size 5
                    // and then set, so "4" is written whether or not the source already existed.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                // There is no catch block, so exceptions propagate to the caller after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplication = ConnectionHolder.Application;
            var form = uiApplication.Forms.ActiveForm;
            // The object is created before the try block, so a failure here is not turned into a
            // veto.
            var defaultDocument = Api.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)defaultDocument).LoadFromForm(form);
                // SetBubbleEvent is called only when deletion is refused, so an allowed delete
                // leaves the bubble state untouched.
                if (!defaultDocument.CanDelete())
                {
                    SetBubbleEvent(false, defaultDocument.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplication = ConnectionHolder.Application;
            var form = uiApplication.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reading the form and then writing it back runs the object's load-to-form logic
                // on the record that was just loaded.
                var uiUdoBean = Api.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                ((UIUDOBean)uiUdoBean).LoadFromForm(form);
                ((UIUDOBean)uiUdoBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The match is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the form type DORBEFEN_ItemPhGrp reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals(FormTypeEx);
        }
    }
}
