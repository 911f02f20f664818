/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_ORAC, using
 * a resources-accounting document created through the UDO factory. Each Before handler copies the
 * form into a new document, runs its check, and on failure or exception shows a status-bar error
 * and calls SetBubbleEvent(false). OnFormDataUpdateBefore stores its document in the tempUdo
 * field, and OnFormDataUpdateAfter writes that same instance back to the form, so the update pair
 * must run in that order. After a successful add, the accounts grid gets one titled row per
 * counted account property.
 */
using System;

using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.API.UDO.Costing.ResourcesAccounting;
using CylaLia.Core.Connection;
using System.Reflection;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler() : base() { }

        /// <summary>
        /// Validates the form before an add by loading it into a fresh document and calling
        /// LoadToFormBeforeAdd, which can also write values back to the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;

            // An InvalidOperationException cancels the add without a status-bar message or error
            // registration, while any other exception is reported and registered before
            // cancelling.
            try
            {

                businessForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(businessForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.InvalidOperationException e) { this.SetBubbleEvent(false); }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally { businessForm.Freeze(false); }

        }

        /// <summary>
        /// Runs only when the add succeeded, then fills the rscAcct grid's data table with one row
        /// per account and writes a title for each row index.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                var titles = new ResourceAccountingTitles();
                SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;
                businessForm.Freeze(true);
                try
                {
                    var matrix = (businessForm.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid);
                    // The account count comes from reflecting over the runtime type of a new
                    // document's Accounts object, not from any stored data.
                    var userFields = ((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts).GetType().GetProperties();
                    int count = GetAccountsCount(userFields);
                    var datatable = matrix.DataTable;
                    // Adds count rows in one call, so rows 0 to count-1 exist for the title loop
                    // below.
                    datatable.Rows.Add(count);
                    for (int i = 0; i < count; i++)
                    {
                        datatable.SetValue("title", i, titles.GetTitle(i));
                    }
                }
                finally
                {
                    businessForm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Counts properties whose names start with "U_", except U_Title and U_LineNum. For
        /// example, properties Code, U_Title, U_LineNum, U_Labor and U_Machine give 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int result = 0;
            foreach (var item in accountsProps)
            {
                if (item.Name.StartsWith("U_") && !item.Name.Equals("U_Title") && !item.Name.Equals("U_LineNum"))
                    result++;
            }
            return result;
        }

        /// <summary>
        /// The form is fetched again from the application by FormUID, replacing the one taken from
        /// the event info.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;

            try
            {
                businessForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // Assigns the field rather than a local, because OnFormDataUpdateAfter reuses this
                // instance.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(businessForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally { businessForm.Freeze(false); }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the form. If no
        /// update-before ran first, tempUdo may hold nothing or an earlier document. Errors are
        /// shown and registered, but the completed update is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;
            businessForm.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(businessForm);
                businessForm.Freeze(false);
            }
            catch (Exception e)
            {
                businessForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally { businessForm.Freeze(false); }
        }

        /// <summary>
        /// Blocks a delete when the document built from the form reports CanDelete() as false,
        /// showing its ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;

            try
            {
                businessForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally { businessForm.Freeze(false); }
        }

        /// <summary>
        /// Resets the form's "Load" user data source to "0" before each load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;

            try
            {
                businessForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                // Item throws when "Load" doesn't exist yet, so the catch creates it as a short
                // number of size 5 and then sets it, leaving it present on every later load.
                businessForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a load, rebuilds the document from the form's header and writes it back to the
        /// form, letting the document fill in what the header alone does not show.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessForm = businessObjectInfo.CurrentForm;

            try
            {
                businessForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm, "header");
                (tempUdo as UIUDOBean).LoadToForm(businessForm);

                // Loading values into the form can leave it in another mode, so it is put back to
                // OK mode, except view-mode forms, which stay read-only.
                if (businessForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    businessForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally { businessForm.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_ORAC are handled, which matches the EnableEvent
            // attribute.
            var result = (businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC");
            return result;
        }
    }
}
