/*
 * Handles data events of the resource property form. Before an add or update, it builds a resource
 * property document through the factory, fills it from the form, and lets the document's check
 * decide whether the event goes on. After an update, it reports the outcome to that document and
 * writes its data back to the form. Before a delete, it asks the document whether deletion is
 * allowed. After a load, it refreshes the form and locks or unlocks the code field. The two update
 * handlers share the resourcePropUdo field, so the after-update step works on the instance the
 * before-update step created.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.CrossIntegration;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Logic;
using CylaLia.ProcessForce.API.Documents.Item;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.RecordSets;
using CylaLia.ProcessForce.Misc;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.Base;
using CylaLia.Core.UI.Events.Data;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.Translations;
using SAPbobsCOM;

using Microsoft.CSharp.RuntimeBinder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Each call creates a fresh document with an empty key, so its contents come only
                // from the form's current data.
                IResourceProperty currUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                ((UIUDOBean)(currUdo)).LoadFromForm(form);
                try
                {
                    // The boolean from LoadToFormBeforeAdd goes to SetBubbleEvent, so a false
                    // result cancels the add.
                    SetBubbleEvent(((UIUDOBean)(currUdo)).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // If the check throws, the error is only shown on the status bar.
                    // SetBubbleEvent is not called on this path.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {

                // The outer catch rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Nothing runs after a successful add; any exception would simply be rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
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
                var form = businessObjectInfo.CurrentForm;
                // The document is kept in a field rather than a local so that
                // OnFormDataUpdateAfter can finish the same instance.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                ((UIUDOBean)(resourcePropUdo)).LoadFromForm(form);
                try
                {
                    SetBubbleEvent(((UIUDOBean)(resourcePropUdo)).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with add, a thrown error is reported on the status bar and SetBubbleEvent
                    // is not called.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                // The active form is used here rather than businessObjectInfo.CurrentForm.
                // AfterUpdate receives ActionSuccess, so the document sees failed saves too, and
                // LoadToForm then rewrites the form from it.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                ((UIUDOBean)(resourcePropUdo)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)(resourcePropUdo)).LoadToForm(form);
                try
                {
                    // Sets the user data source "Load" to "1". If Item throws because the source
                    // does not exist yet, the catch creates it and sets it again.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // The source is created as a short number of length 5 before the value is
                    // written.
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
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
                IResourceProperty currUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty);
                try
                {
                    // Freezing stops redraws while the form is read, and the finally block
                    // unfreezes it even when an exception occurs.
                    form.Freeze(true);
                    ((UIUDOBean)(currUdo)).LoadFromForm(form);
                    // A false CanDelete cancels the delete and passes the document's
                    // ErrorDescription as the message.
                    if (!currUdo.CanDelete())
                    {
                        SetBubbleEvent(false, currUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the delete, using the exception text as the
                    // message.
                    SetBubbleEvent(false, ex.Message);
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
                IResourceProperty currUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                ((UIUDOBean)(currUdo)).LoadFromForm(form);
                ((UIUDOBean)(currUdo)).LoadToForm(form);
                // In view mode the form is left untouched. Otherwise it is set to OK mode, since
                // freshly loaded data has no pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // "rscCodBox" is made editable for the mode given as 1 only when the document
                    // can be deleted.
                    if (!currUdo.CanDelete())
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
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
                // Only the exact, case-sensitive form type "DORBEFEN_ResourceProp" is routed to
                // these handlers.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp");

            }

            catch (Exception)
            {

                throw;
            }
        }
    }
}
