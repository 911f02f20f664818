/*
 * Ties the resource property form's data events to a resource property document object. Before add
 * or update, the object is filled from the form and its check decides whether the action goes
 * ahead. Before delete, CanDelete decides. After load, the object is written back to the form, and
 * CanDelete sets whether the code field can be edited. The update path keeps its object in a field
 * between the before and after events. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [ExtreemeLogging]
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set only in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, so the
        /// after-update handler needs the before-update handler to have run first on this instance.
        /// The other handlers declare locals of the same name that hide this field.
        /// </summary>
        private IResourceProperty resourcePropUdo;

        public ResourcePropertyDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A new object is created for each add, so nothing carries over from earlier
                // events.
                IResourceProperty resourcePropUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                resourcePropUdo.LoadFromForm(form);

                try
                {
                    // The result of the pre-add check decides whether the add goes ahead. If the
                    // check throws, the error goes to the status bar and the add is cancelled.
                    SetBubbleEvent(resourcePropUdo.LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The status bar text is the translated add-error message, a colon, then the
                    // exception message.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                                                          SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // Outer exceptions are rethrown unchanged with their original stack trace, and the
                // other handlers do the same.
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
                var form = businessObjectInfo.CurrentForm;
                // Assigns the field rather than a local, so OnFormDataUpdateAfter can reuse this
                // same object and the state it loaded from the form.
                resourcePropUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                resourcePropUdo.LoadFromForm(form);
                try
                {
                    // Same rule as for add: the result of the pre-update check decides whether the
                    // update proceeds, and an exception is shown in the status bar and cancels it.
                    SetBubbleEvent(resourcePropUdo.LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                                                          SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Passes whether the update succeeded before the object writes its data back into
                // the form.
                resourcePropUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                resourcePropUdo.LoadToForm(form);

                try
                {
                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then adds it as a short number of length 5 and sets the same value, so after
                    // any update "Load" ends up as "1".
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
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
                var form = businessObjectInfo.CurrentForm;
                IResourceProperty resourcePropUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otResourceProperty);
                try
                {
                    // Freezing stops redraws while the object reads the form. The finally block
                    // unfreezes it whether the check passes, fails or throws.
                    form.Freeze(true);
                    resourcePropUdo.LoadFromForm(form);
                    // When CanDelete returns false, the delete is cancelled with the object's
                    // ErrorDescription as the message.
                    if (!resourcePropUdo.CanDelete())
                        SetBubbleEvent(false, resourcePropUdo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception during loading or the check also cancels the delete, with the
                    // exception text as the message.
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
                IResourceProperty resourcePropUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                resourcePropUdo.LoadFromForm(form);
                // The form is read into the object and then written back, so the object can
                // refresh what the form shows for the loaded record.
                resourcePropUdo.LoadToForm(form);

                // In view mode the form is left as it is. Otherwise it is set to OK mode, and the
                // rscCodBox editable attribute for mode value 1 follows CanDelete: false makes it
                // not editable, true makes it editable.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    if (!resourcePropUdo.CanDelete())
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool ResourcePropertyUsedInResource(string resourcePropertyCode)
        {
            // Looks up rows in @DORBEFEN_RSC1 whose U_PrpCode equals the given code and returns
            // true when there is at least one. For example, two matching rows give RecordCount 2,
            // so the result is true, and zero rows give false.
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_RSC1";
            qm.SetSimpleResultFields(new[] { "Code" });
            qm.SetSimpleWhereFields(new[] { "U_PrpCode" });
            // The using block disposes the recordset on both return paths.
            using (var resPropRs = qm.ExecuteSimpleParameters("", resourcePropertyCode))
            {
                if (resPropRs.RecordCount >= 1)
                    return true;
            }

            return false;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_ResourceProp" are handled; every other
                // form type returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
