/*
 * Handles the add, update, delete and load data events of the DORBEFEN_ResourceProp form by
 * building a resource property document object from the form's current data. Most handlers create
 * the object through UdoFactoryClass with an empty code, fill it with LoadFromForm, then call a
 * step-specific method whose result or exception decides, through SetBubbleEvent, whether the
 * operation goes ahead. Update is split across two handlers: the before handler stores its object
 * in the shared resourcePropUdo member, and the after handler reuses that object, so it relies on
 * the before handler having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using SAPbouiCOM;

    using System;

    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A new document object is built on every add, so no state is carried over from
                // earlier events.
                var resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document_dot_ResourcePropertyUDO) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so returning
                    // false cancels the add.
                    SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The add is cancelled here, so an exception stops the record from being saved.
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged so the caller gets the original exception and stack trace.
                throw;
            }
        }

        /// <summary>
        /// No work happens after an add; the try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Unlike the other handlers, this assigns the shared member instead of a local, so
                // OnFormDataUpdateAfter can use the same object.
                resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document_dot_ResourcePropertyUDO) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean from LoadToFormBeforeUpdate decides whether the update
                    // continues.
                    SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // The error is shown on the status bar with the translated
                    // DORBEFEN_UpdateError prefix followed by the exception message.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the application's active form rather than from
                // businessObjectInfo.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Marks the form as reloaded by setting the Load user data source to 1.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // If Item throws because Load does not exist yet, the data source is created
                    // as a short number of length 5 and then set.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is used here rather than businessObjectInfo.CurrentForm.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The factory result is cast through dynamic instead of with as, so a result of
                // the wrong type throws.
                CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty resourcePropUdo = (dynamic)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document_dot_ResourcePropertyUDO);
                try
                {
                    // Freezing stops the form from redrawing while it is read; the finally block
                    // unfreezes it even when an exception occurs.
                    form.Freeze(true);
                    (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, the delete is cancelled and the object's
                    // ErrorDescription is passed along with the cancellation.
                    if (!(resourcePropUdo as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                        SetBubbleEvent(false, (resourcePropUdo as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception during the check also cancels the delete, with the exception
                    // message.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The object is rebuilt from the loaded form data and written back, so the form
                // shows what the document object produces.
                var resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document_dot_ResourcePropertyUDO) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // In view mode the form mode and field editability are left as they are.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // Sets OK mode so that loading the record does not leave the form marked as
                    // changed.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // The rscCodBox item stays editable only while CanDelete is true, and is
                    // locked when CanDelete is false.
                    if (!(resourcePropUdo as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_ResourceProp form type are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Compares FormTypeEx exactly, so only this form type is handled and the
                // comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
