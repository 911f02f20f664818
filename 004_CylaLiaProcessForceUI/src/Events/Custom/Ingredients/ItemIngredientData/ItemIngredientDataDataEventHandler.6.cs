/*
 * Handles data events for the item ingredient data form by running each change through an item
 * ingredient document. Before add, update or delete, a document is created from the factory and
 * filled from the form, then asked to validate. If validation fails or anything throws, a
 * status-bar error is shown and SetBubbleEvent(false) cancels the event. Update is split across
 * two handlers: OnFormDataUpdateBefore stores the form and document in fields, and
 * OnFormDataUpdateAfter reuses them, so the before-handler must run first. A "Load" user data
 * source is reset before each load and set again after an update. After add and delete, the item
 * name and unit user data sources are blanked.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using NLog;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    /// <summary>
    /// HandleEvent checks the same form type string, so only events from that form reach the
    /// handlers below.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// A new document is filled from the form, and LoadToFormBeforeAdd decides whether the add
        /// may proceed; a false result or any exception cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes form fields; the
                // finally block unfreezes on every path.
                tempForm.Freeze(true);
                var tempUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as
                        IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    // The message text is the failing document's ErrorDescription, so it must be
                    // read from this same instance.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// The form and document go into fields rather than locals because OnFormDataUpdateAfter
        /// reuses them. The form is unfrozen here only when validation fails or throws; on success
        /// it stays frozen until the after-handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as
                        IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Shared by the two update handlers; these hold the form and document from the most recent
        /// OnFormDataUpdateBefore.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        IItemIngredientData tempUdo;

        /// <summary>
        /// Writes the stored document back to the form once the update is saved, using the fields
        /// set by OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists, for example after OnFormDataLoadBefore
                // created it; that exception is ignored so the value can still be set below.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {}

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Ends the freeze begun in OnFormDataUpdateBefore; the catch also unfreezes, so
                // the form is not left frozen when the write-back fails.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Runs after the write-back step whether or not that step succeeded; a failure
                // here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception)
            {}
        }


        /// <summary>
        /// Deletion is blocked when the document filled from the form returns false from CanDelete,
        /// and its ErrorDescription is shown as the reason.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as
                        IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the form is read into a fresh document and written back, so the
        /// document's own form-filling logic runs on the loaded data; certificates are then
        /// cleared.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as
                        IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // OK mode marks the freshly loaded form as unchanged, while a form in view mode
                // keeps that mode.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up through the application by FormUID instead of CurrentForm.
            var tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Resets "Load" to "0" before each load; if the data source does not exist yet,
                // Item throws and the catch creates it as a short number of size 5 before setting
                // the value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Base handling runs first, then the item name and unit fields are blanked; any exception
        /// is rethrown unchanged to the caller.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Same sequence as after an add: base handling, then the item name and unit fields are
        /// cleared, with exceptions rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The local function returns the data-sources collection, the user data sources and both
        /// entries as one tuple, so each COM object can be released explicitly after use. Any
        /// failure, such as a missing "ItmNme" or "ItmUom" entry, is swallowed, and the finally
        /// block always unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (SAPbouiCOM.DataSource dataSource, SAPbouiCOM.UserDataSources userDataSources,
                    SAPbouiCOM.UserDataSource userDataSource_ItmNme,
                    SAPbouiCOM.UserDataSource userDataSource_ItmUom) GetUserDataSources()
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var userDataSource_ItmNme = userDataSources.Item("ItmNme");
                    var userDataSource_ItmUom = userDataSources.Item("ItmUom");
                    return (dataSource: dataSources, userDataSources, userDataSource_ItmNme, userDataSource_ItmUom);
                }

                (SAPbouiCOM.DataSource DataSource, SAPbouiCOM.UserDataSources UserDataSources,
                    SAPbouiCOM.UserDataSource UserDataSource_ItmNme,
                    SAPbouiCOM.UserDataSource UserDataSource_ItmUom) = GetUserDataSources();
                // ValueEx is set to an empty string so both fields show blank.
                UserDataSource_ItmNme.ValueEx = "";
                UserDataSource_ItmUom.ValueEx = "";
                // References are released in the reverse order they were obtained, from the single
                // entries up to the data-sources collection.
                Marshal.ReleaseComObject(UserDataSource_ItmUom);
                Marshal.ReleaseComObject(UserDataSource_ItmNme);
                Marshal.ReleaseComObject(UserDataSources);
                Marshal.ReleaseComObject(DataSource);
            }
            catch
            {}
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
