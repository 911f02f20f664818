/*
 * Handles SAP Business One data events for the resource property form by building a resource
 * property document from the form and letting it decide or finish each step. Before add and
 * update, the document's own checks return whether the event goes on. After update, the same
 * instance is finished and loaded back into the form. Before delete, CanDelete can cancel the
 * delete. After load, the document is reloaded, and CanDelete sets whether the resource code box
 * can be edited. The update pair shares resourcePropUdo, so the before handler must run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // A new document is created for each add and filled from the form before its check
            // writes back to the form and returns whether the add proceeds.
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
            ((UIUDOBean)doc).LoadFromForm(form);
            try
            {
                // The result of LoadToFormBeforeAdd decides whether the add goes on; an exception
                // writes the translated error to the status bar and cancels the add.
                SetBubbleEvent(((UIUDOBean)doc).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    string.Format(
                        "{0}: {1}",
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"),
                        ex.Message),
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Intentionally left empty
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The document is kept in resourcePropUdo instead of a local so that
            // OnFormDataUpdateAfter can reuse the same instance.
            resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
            ((UIUDOBean)resourcePropUdo).LoadFromForm(form);
            try
            {
                SetBubbleEvent(((UIUDOBean)resourcePropUdo).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                // The message reads as the translated text, a colon, then the exception text, for
                // example "<translated>: <ex.Message>", and the update is then cancelled.
                ConnectionHolder.Application.StatusBar.SetText(
                    string.Format(
                        "{0}: {1}",
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),
                        ex.Message),
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        // U zmennej resourcePropUdo musi byt payload pred updatom formulara
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate receives whether the update succeeded before the document is loaded into
            // the active form.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            ((UIUDOBean)resourcePropUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
            ((UIUDOBean)resourcePropUdo).LoadToForm(form);

            // Item throws when the "Load" user data source does not exist yet, so the first update
            // adds it as a short number of length 5 and later updates only overwrite it with "1".
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceProperty doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty);
            try
            {
                // Freezing stops redraw while the form is read; the finally block unfreezes it
                // even when the delete is cancelled or an exception is thrown.
                form.Freeze(true);
                ((UIUDOBean)doc).LoadFromForm(form);
                // A refused delete is cancelled with the document's ErrorDescription; an exception
                // is cancelled with its own message.
                if (!doc.CanDelete())
                    SetBubbleEvent(false, doc.ErrorDescription);
            }
            catch (System.Exception exp)
            {
                SetBubbleEvent(false, exp.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
            ((UIUDOBean)doc).LoadFromForm(form);
            ((UIUDOBean)doc).LoadToForm(form);

            // In view mode the form is left untouched; otherwise it is put back into OK mode after
            // the reload.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // When CanDelete returns false, the rscCodBox item is set to non-editable;
                // otherwise it is made editable.
                if (!doc.CanDelete())
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(
                        BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(
                        BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_True);
                }
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_ResourceProp" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so events from every other form type are
            // skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}
