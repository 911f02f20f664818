/*
 * Connects SAP Business One data events on forms of type DORBEFEN_ResourceProp to a resource
 * property document object. Each handler gets that object from UdoFactoryClass and fills it from
 * the form. It then either checks the record before add, update or delete, or writes data back to
 * the form after load or update. Update is split across two calls that share the resourcePropUdo
 * field: OnFormDataUpdateBefore creates and fills it, and OnFormDataUpdateAfter reuses that
 * instance, so the before handler must run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // A new object is created on every add, so its state comes only from LoadFromForm
                // on the current form.
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument((string.Empty), ObjectTypes.otResourceProperiety) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    // LoadToFormBeforeAdd returns a bool that is handed to SetBubbleEvent. If it
                    // throws instead, the message goes to the status bar, SetBubbleEvent is not
                    // called, and the outer catch never sees the exception.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                }
            }
            catch (Exception)
            {
                throw;
            }


        }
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
                Form form = businessObjectInfo.CurrentForm;
                // This assigns the class field rather than a local, so the same filled object is
                // still available in OnFormDataUpdateAfter.
                resourcePropUdo = UdoFactoryClass.CreateDocument((string.Empty), ObjectTypes.otResourceProperiety) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with add, a failure is only reported on the status bar and SetBubbleEvent
                    // is not called.
                    ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // This handler takes the active form rather than businessObjectInfo.CurrentForm.
                // It passes the update's success flag to AfterUpdate and then writes the object's
                // data back to the form.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the Load user data source does not exist yet. The first
                    // update on a form therefore falls into the catch, which adds it as a short
                    // number of size 5 and then sets it to 1.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument((string.Empty), ObjectTypes.otResourceProperiety);
            try
            {
                // Freezing stops redraws while the form is read. The finally block unfreezes it
                // whether or not loading or the check throws.
                form.Freeze(true);
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, its ErrorDescription goes to SetBubbleEvent with
                // false. Any exception is turned into the same call with its message instead of
                // propagating.
                if (!resourcePropUdo.CanDelete())
                {
                    SetBubbleEvent(false, resourcePropUdo.ErrorDescription);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument((string.Empty), ObjectTypes.otResourceProperiety) as IResourceProperty;

                (resourcePropUdo as UIUDOBean).LoadFromForm(form);


                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps its mode. Otherwise it is set to OK mode after
                // loading, and rscCodBox is made editable only when the loaded record can be
                // deleted.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!resourcePropUdo.CanDelete())
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Only events from forms of type "DORBEFEN_ResourceProp" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive string comparison on the extended form type.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
