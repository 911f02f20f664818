/*
 * Keeps a ProcessForce item phrase group document in step with its SAP Business One form across
 * form data events. Each handler gets the form, freezes it and builds a new document through
 * UdoFactoryClass. It then loads the form's values into the document and either validates them
 * (before add, update or delete) or writes them back to the form (after update or load). A failed
 * check or any exception cancels the event through SetBubbleEvent with a message, and each finally
 * block unfreezes the form. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UserForms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// PostSharp's Log aspect adds logging to the methods. EnableEvent names the same form
    /// identifier that HandleEvent compares against.
    /// </summary>
    [Log]
    [EnableEvent(FormUID: "DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler: ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);

            Application application = CylaLia.Core.Connection.ConnectionHolder.Application;
            // The form checked here is whichever form is active, not one looked up from
            // businessObjectInfo.FormUID.
            Form form = application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // If the factory result is not of the expected type, the as casts yield null and
                // the later member call throws. That exception is caught below and cancels the
                // event.
                IItemPhraseGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessPhraseGroup) as IItemPhraseGroup;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // LoadFromForm must run first so the document holds the form's current values
                // before the add check runs. A false result cancels the add with the document's
                // ErrorDescription.
                if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    // The bubble flag is set to true explicitly so the add goes ahead after a
                    // passed check.
                    SetBubbleEvent(true);
                }

            }
            catch (Exception error)
            {
                // Any exception during loading or checking cancels the add and shows the exception
                // text.
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                // The unfreeze sits in finally so the form is released even when loading or
                // checking throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            Application application = CylaLia.Core.Connection.ConnectionHolder.Application;
            Form form = application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemPhraseGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessPhraseGroup) as IItemPhraseGroup;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Same flow as the add handler, but LoadToFormBeforeUpdate decides whether the
                // update may proceed.
                if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }

            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            Application application = GetApplication();
            // The form is looked up by the event's FormUID here, not taken as the active form.
            Form form = application.Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);
                IItemPhraseGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessPhraseGroup) as IItemPhraseGroup;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when no "Load" user data source exists yet. The catch then
                    // creates a short-number source of length 5 and sets the value to "4" again.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }

            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }


        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            Application application = CylaLia.Core.Connection.ConnectionHolder.Application;
            Form form = application.Forms.ActiveForm;
            // The document is created before the try, so an exception from the factory is not
            // turned into a cancelled event here, and the form is not yet frozen.
            IItemPhraseGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessPhraseGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete is called through IUDOBean, not UIUDOBean. A false result cancels the
                // delete with the document's message, and the return still runs the finally
                // unfreeze.
                if ((doc as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete() == false)
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                    return;
                }
                // Reached only when deletion is allowed. Any exception thrown from this dependency
                // handling cancels the delete.
                otherUDOsDocumentsDependenceHandler.handleDependence(doc);
                
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            Application application = CylaLia.Core.Connection.ConnectionHolder.Application;
            Form form = application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // After a record loads, the document reads the form and writes back to it, so
                // values the document sets are shown on the form.
                IItemPhraseGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessPhraseGroup) as IItemPhraseGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                (doc as API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Only events whose form type is "DORBEFEN_ItemPhGrp" are handled; the comparison is
        /// case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}
