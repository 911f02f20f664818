/*
 * Checks and syncs the item ingredient data form with its document object around the client's add,
 * update, delete and load data events, and only for forms of type DORBEFEN_ItmIgdData. Each
 * before-event builds a new document through the factory, fills it from the form and lets it
 * validate. A failed check shows a status-bar error and cancels the event by turning off bubbling.
 * An update spans two calls: the before-handler keeps the form and document in instance members,
 * and the after-handler reuses them to write the saved state back to the form. A "Load" user data
 * source is set to "0" before a load and "6" after an update, and add and delete blank the item
 * name and unit fields.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.Debug;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ItemIngredientDataDataEventHandler()
        {

        }

        /// <summary>
        /// Runs before a new record is saved: the document copies its values from the form, then
        /// LoadToFormBeforeAdd decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while the document reads and writes its
                // fields; the finally block unfreezes it on every path, including the cancel
                // paths.
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    // Turning bubbling off stops the client from carrying out the add.
                    this.SetBubbleEvent(false);
                    return;
                }


            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exception.Message });
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                this.SetBubbleEvent(false);
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike the add handler, the form and document are stored in instance members rather than
        /// locals, because OnFormDataUpdateAfter works on this same document after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        new object[] { tempUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                    // There is no finally block here, so each failure path unfreezes the form
                    // itself; on success the form stays frozen until OnFormDataUpdateAfter
                    // unfreezes it.
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    new object[] { exception.Message });
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the form after the
        /// save, then sets the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                    // Add throws when a "Load" source already exists on the form; the empty catch
                    // ignores that, so the source is only created when it is missing.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }
            
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    new object[] { exception.Message });
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }

            try
            {
                // The value is written as the text "6" into the short-number source, and any
                // failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// The delete is cancelled when the document's CanDelete check fails, and its
        /// ErrorDescription is shown in the status bar.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exception.Message });
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                this.SetBubbleEvent(false);
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// After a record loads, the form is read into a new document and written back from it, and
        /// the certificates are then cleared.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // A form in view mode keeps its mode; any other mode is reset to OK so the loaded
                // record shows as unchanged.
                if(tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exception.Message });
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Limits the handler to the item ingredient data form type, which is the same string as
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// The form is looked up by its UID through the application's form collection. If reading
        /// the "Load" source throws because it does not exist, the catch creates it and then sets
        /// it to "0".
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        /// <summary>
        /// The base handling runs first, and then the item name and unit fields are blanked for the
        /// next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Same clearing as after an add, so fields left from the deleted record do not stay on the
        /// form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources, then releases the COM wrapper of each
        /// object it fetched, innermost first. Any error, such as a missing source, is swallowed,
        /// and the form is still unfrozen.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var DataSources = tempForm.DataSources;
                var UserDataSources = DataSources.UserDataSources;
                var ItmNme = UserDataSources.Item("ItmNme");
                var ItmUom = UserDataSources.Item("ItmUom");
                ItmNme.ValueEx = "";
                ItmUom.ValueEx = "";
                Marshal.ReleaseComObject(ItmUom);
                Marshal.ReleaseComObject(ItmNme);
                Marshal.ReleaseComObject(UserDataSources);
                Marshal.ReleaseComObject(DataSources);
            }
            catch
            {

            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
    }
}
