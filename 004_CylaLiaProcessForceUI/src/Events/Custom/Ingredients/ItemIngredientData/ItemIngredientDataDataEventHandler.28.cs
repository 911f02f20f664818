/*
 * Checks and syncs one item's ingredient data on forms of type "DORBEFEN_ItmIgdData" around SAP
 * Business One data events. The before-add, before-update and before-delete handlers each build a
 * fresh document through UdoFactoryClass and fill it from the form. If a check fails or an
 * exception is thrown, they show an error and cancel the event with SetBubbleEvent(false). The
 * update pair shares the form and document through class fields: the before handler freezes the
 * form and stores both, and the after handler writes the document back and unfreezes. After an add
 * or delete, the item name and unit of measure user data sources are emptied.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler() : base() { }

        /// <summary>
        /// Runs before an add. The document is filled from the form, and LoadToFormBeforeAdd
        /// decides whether the add may go ahead; when it refuses, its reason is read from
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                // The "as" cast yields null if the factory returns another type, which lands in
                // the catch block below and cancels the add.
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Handing false back to the platform stops the add from going ahead.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                // Runs on every path, including the early returns, so this handler does not leave
                // the form frozen.
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Assigns the class fields tempForm and tempUdo rather than locals, so
        /// OnFormDataUpdateAfter can reuse them. On success the form stays frozen and is unfrozen
        /// in the after handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // There is no finally block here, so each failure path must unfreeze the form
                    // itself.
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when a source named "Load" already exists; the empty catch lets the
                // existing one be reused.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Any failure writing this value is ignored, so it does not raise an error after
                // the update has been handled.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch { }
        }

        /// <summary>
        /// CanDelete decides whether the record may be removed. On false, its ErrorDescription is
        /// shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the loaded record through the document object and back onto the form, then clears
        /// the certificates on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // A form in view mode keeps that mode; any other mode is set to OK after the load.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }

        }

        /// <summary>
        /// Returns true only for events whose form type is "DORBEFEN_ItmIgdData".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Sets "Load" to "0" before each load. If reading the source throws, for example because
        /// it does not exist yet, it is created first and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by its unique ID in the application's form collection.
            Form currentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

            try
            {
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            // Empties the name and unit fields after the base handling, so values from the added
            // record do not stay on the form.
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Any error, such as a missing "ItmNme" or "ItmUom" source, is swallowed, so clearing is
        /// best-effort and does not cancel the event.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                DataSource dataSources = currentForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource itemNameDataSource = userDataSources.Item("ItmNme");
                UserDataSource itemUomDataSource = userDataSources.Item("ItmUom");
                itemNameDataSource.ValueEx = "";
                itemUomDataSource.ValueEx = "";
                // Releases the COM wrappers in reverse order of retrieval once the values are
                // written.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemUomDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemNameDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources);
            }
            catch
            {
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
    }
}
