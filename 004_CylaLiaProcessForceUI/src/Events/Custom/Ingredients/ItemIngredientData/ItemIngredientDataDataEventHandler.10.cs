/*
 * Handles SAP Business One data events for the DORBEFEN_ItmIgdData form by checking add, update
 * and delete through a ProcessForce item-ingredient UDO object built from the form, and by
 * refreshing the form after load and update. Each before-handler creates the object with
 * UdoFactoryClass and fills it with LoadFromForm. It then runs a check, and on failure shows a
 * status-bar error and calls SetBubbleEvent(false) to cancel the action. Update is split across
 * two handlers: OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the two must run in that order. A "Load" user data source
 * is set to "0" before a load and "6" after an update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItmIgdData")]
    partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Before an add, the form values are copied into a fresh object. LoadToFormBeforeAdd must
        /// then return true, or the add is cancelled with the object's ErrorDescription shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // If the factory result is not both IItemIngredientData and UIUDOBean, an as-cast
                // gives null. The next call then throws, and the catch below cancels the add.
                var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itmIgd) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // Any exception also cancels the add, after it is shown and registered with
                // ExceptionHandler.
                this.SetBubbleEvent(false);
            }
            finally { tempForm.Freeze(false); }
        }

        /// <summary>
        /// Unlike the other handlers, this one assigns tempForm and tempUdo rather than locals,
        /// because OnFormDataUpdateAfter reads both. There is no finally here, so after a
        /// successful check the form stays frozen until OnFormDataUpdateAfter calls Freeze(false).
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itmIgd) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    // The form is thawed here only on the failure path, since the success path
                    // leaves thawing to OnFormDataUpdateAfter.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws if "Load" already exists, and the empty catch ignores that, so this
                // step only creates the source when it is missing.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

            }
            catch (Exception) { }
            // The object captured in OnFormDataUpdateBefore is written back to the form. Both
            // branches thaw the form, ending the freeze begun before the update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Any failure to set the value is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itmIgd) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Delete is gated by CanDelete on the loaded object instead of a LoadToForm check.
                // A false result cancels the delete.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally { tempForm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // The object is filled from the freshly loaded form and then written back with
                // LoadToForm.
                var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itmIgd) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Certificates are cleared after the object is written back to the form.
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                // Any mode other than view is reset to OK mode after the load.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally { tempForm.Freeze(false); }
        }

        /// <summary>
        /// Only events from the DORBEFEN_ItmIgdData form type reach the handlers in this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application's Forms collection rather
            // than taken from CurrentForm.
            SAPbouiCOM.Form tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Setting "Load" throws when the source does not exist. The catch then creates it
                // as a short number of size 5 and sets it to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add or delete, the base handling runs first and then the item
            // name and unit fields are emptied.
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Empties the ItmNme and ItmUom user data sources on the event's form. If either source is
        /// missing, the error is swallowed, and finally still thaws the form.
        /// </summary>
        static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var dataSource = tempForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                var itemNameUserDataSource = userDataSources.Item("ItmNme");
                var itemUomUserDataSource = userDataSources.Item("ItmUom");

                itemNameUserDataSource.ValueEx = "";
                itemUomUserDataSource.ValueEx = "";

                // The COM wrappers are released in the reverse order of retrieval. If an earlier
                // step throws, none of them are released here.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemUomUserDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemNameUserDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSource);
            }
            catch { return; }
            finally { tempForm.Freeze(false); }
        }
    }
}
