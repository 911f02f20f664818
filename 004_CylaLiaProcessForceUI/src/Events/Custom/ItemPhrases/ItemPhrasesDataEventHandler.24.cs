/*
 * Handles SAP Business One data events for item phrase forms. Before an add, update or delete, it
 * rebuilds an item phrase document from the form and lets that document's checks decide whether
 * the event goes on. After a load or update, it writes the document's data back into the form.
 * Each handler creates a fresh document, so nothing is kept between events. Every handler except
 * OnFormDataAddAfter freezes the form while working and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Messaging;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the active form, not from businessObjectInfo as in
            // OnFormDataUpdateAfter.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try {
                frm.Freeze(true);
                // The document starts empty and is filled only from the form's current values by
                // the next line.
                var doc = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPhrase) as IItemPhrase;
                (doc as UIUDOBean).LoadFromForm(frm);

                // A false result cancels the add and passes on the document's ErrorDescription.
                // True lets it go ahead.
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception exp)
            {
                // Any exception while reading or checking the form also cancels the add, using the
                // exception message.
                SetBubbleEvent(false, exp.Message);
            }
            finally { frm.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the "GroupName" user data source once the add has finished.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                var doc = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPhrase) as IItemPhrase;
                (doc as UIUDOBean).LoadFromForm(frm);
                // Same flow as the add check, but through the update check.
                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, doc.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception exp)
            {
                SetBubbleEvent(false, exp.Message);
            }
            finally { frm.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Here the form is found by the event's FormUID instead of the active form.
            var frm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // This try has no catch, so an exception leaves the handler and no bubble event is
            // set.
            try
            {
                frm.Freeze(true);
                var doc = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPhrase) as IItemPhrase;
                (doc as UIUDOBean).LoadToForm(frm);
                try
                {
                    // Item throws when "Load" does not exist yet. The catch then adds it as a
                    // short number of length 5 and sets the same "4".
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            var doc = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPhrase) as IItemPhrase;
            try
            {
                frm.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(frm);
                // When CanDelete is true, nothing is set here, so the delete goes ahead unless an
                // exception occurs.
                if (!doc.CanDelete())
                {
                    // The argument is a message key passed to the status bar, not the displayed
                    // text.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (Exception exp) { SetBubbleEvent(false, exp.Message); }
            finally { frm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Reads the freshly loaded form values into the document, then writes the document
                // back to the same form.
                var doc = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemPhrase) as IItemPhrase;
                (doc as UIUDOBean).LoadFromForm(frm);
                (doc as UIUDOBean).LoadToForm(frm);
            }
            catch (Exception exp)
            {
                // Errors here are reported only through the bubble event message.
                SetBubbleEvent(false, exp.Message);
            }
            finally { frm.Freeze(false); }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_OIPhra" reach the handlers here; all other forms
        /// are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and a null FormTypeEx would throw.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
