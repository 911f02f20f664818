/*
 * Validates and guards resource group records on forms of type "DORBEFEN_ResourceGroup". For add,
 * update, delete and load events, a handler builds a new resource group document from the factory
 * with otSTATION_HOUR and fills it from the form. Before add or update, the document's result
 * decides whether the event goes on. Before delete, its CanDelete check decides. After load, the
 * document is written back to the form, and CanDelete sets whether "grpCodBox" can be edited.
 * HandleEvent limits handling to forms whose FormTypeEx matches that same string.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so a change to one needs the
    /// same change to the other.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A new document is made for each event, so no document state is carried between
                // events and the form is its only source of data.
                IResourceGroup doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otSTATION_HOUR) as IResourceGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bubble flag comes from LoadToFormBeforeAdd, so a false result cancels
                    // the add. If that call throws, the error goes to the status bar and the
                    // add is cancelled as well.
                    SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception exception)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exception.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace. Failures while creating or loading
                // the document reach the caller rather than the status bar.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add has succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otSTATION_HOUR) as IResourceGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same as the add path: a false result cancels the update, and an exception is
                    // shown on the status bar and cancels the update too.
                    SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception exception)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exception.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one reads the active form rather than
                // businessObjectInfo.CurrentForm.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otSTATION_HOUR);
                try
                {
                    // Freezing stops the form from redrawing while the document loads. The finally
                    // block unfreezes it even when loading or the check throws, so the form is
                    // never left frozen.
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    if (!doc.CanDelete())
                    {
                        // The document's ErrorDescription goes out with the cancellation as its
                        // message.
                        SetBubbleEvent(false, doc.ErrorDescription);
                    }
                }
                catch (Exception exception)
                {
                    // Any failure while loading or checking cancels the delete. Its message goes
                    // through SetBubbleEvent, not straight to the status bar as in the add and
                    // update paths.
                    SetBubbleEvent(false, exception.Message);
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
                var form = businessObjectInfo.CurrentForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otSTATION_HOUR) as IResourceGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
                // The document is loaded back to the form before this check. If CanDelete is
                // false, "grpCodBox" is made not editable; otherwise it is made editable again.
                // This way a value from an earlier record does not carry over.
                if (!doc.CanDelete())
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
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
                // The == comparison is exact and case-sensitive, so any other form type is
                // ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
