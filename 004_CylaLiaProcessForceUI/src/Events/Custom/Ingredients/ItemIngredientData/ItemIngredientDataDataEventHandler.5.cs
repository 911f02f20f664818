/*
 * Handles the data events of forms whose type is "DORBEFEN_ItmIgdData" in the SAP Business One UI
 * API. For add, update and delete, each handler builds an item ingredient document through
 * UdoFactoryClass, fills it from the form with LoadFromForm, and validates it. If validation
 * fails, it shows a status bar error and calls SetBubbleEvent(false) to stop the action. An update
 * spans two events that share tempForm and tempUdo: the before event freezes the form and keeps
 * both objects, and the after event writes the document back and unfreezes the form. The "Load"
 * user data source is set to "0" before a load and to "6" after an update.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_ItmIgdData")]
	partial class ItemIngredientDataDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler() { }

        /// <summary>
        /// Validates a new record before the add goes ahead, and stops the add when the check
        /// fails. The finally block unfreezes the form on every path, including when the factory or
        /// validation throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The as-casts yield null if the factory returns another type. LoadFromForm then
                // throws a NullReferenceException, which the catch block turns into a cancelled
                // add.
                IItemIngredientData tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IItemIngredientData) as IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result means the add must not proceed, and ErrorDescription carries the
                // reason to the status bar.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                        ("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                ("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Stores the form and document in the tempForm and tempUdo fields so OnFormDataUpdateAfter
        /// can reuse them. On success the form stays frozen until that after handler releases it,
        /// so the freeze is released here only on the failure paths.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IItemIngredientData) as IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                        ("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                    ("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo. The steps run in
        /// order: ensure "Load" exists, write the document back to the form and unfreeze it, then
        /// set "Load" to "6".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error here, such as the source already existing after OnFormDataLoadBefore
                // created it, is ignored, so the value is written at the end either way.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception)
            { }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);

                // Unfreezing on both the success and error paths closes the freeze begun in
                // OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                    ("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Failures are ignored, so an unwritable "Load" never turns a finished update into
                // an error.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Asks the document whether the loaded record may be deleted, and cancels the delete when
        /// CanDelete returns false or anything throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IItemIngredientData tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IItemIngredientData) as IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                if (!tempUdo.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                        ("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                ("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the form from a document read off the freshly loaded data, then clears
        /// certificates. It then puts the form in OK mode unless it is in view mode, which is left
        /// as is.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IItemIngredientData tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IItemIngredientData) as IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                (tempUdo as API.Core.UIUDOBean).LoadToForm(form);
                Forms.Custom.Ingredients.ItemIngredientData.ItemIngredientDataFormHelper
                    .ClearCertificates(businessObjectInfo.CurrentForm);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage
                ("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts this handler to events whose FormTypeEx is exactly "DORBEFEN_ItmIgdData".
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Looks the form up through the application by FormUID rather than using CurrentForm.
        /// </summary>
        public override void OnFormDataLoadBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            // Sets "Load" to "0". If Item throws because the source does not exist yet, the catch
            // creates it as a short number of size 5 and then sets it.
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After the base handling, empties the item name and unit fields so they are blank once a
        /// record is added.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Same clearing as after an add, so fields from the deleted record do not stay visible.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources, then releases the COM wrappers in
        /// reverse order of acquisition. Any error is swallowed, and the finally block still
        /// unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource ItmNme = userDataSources.Item("ItmNme");
                UserDataSource ItmUom = userDataSources.Item("ItmUom");
                ItmNme.ValueEx = "";
                ItmUom.ValueEx = "";
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ItmUom);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ItmNme);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources);
            }
            catch { }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
