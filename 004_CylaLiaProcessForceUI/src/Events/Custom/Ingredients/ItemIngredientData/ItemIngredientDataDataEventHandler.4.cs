/*
 * Handles SAP Business One data events for the form type "DORBEFEN_ItmIgdData", which HandleEvent
 * filters on. Before an add, update or delete, each handler builds an item ingredient data
 * document through the factory, fills it from the form and runs a check. If the check fails, it
 * shows a status bar error and cancels the operation with SetBubbleEvent(false). The update
 * handlers share the fields tempForm and tempUdo, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run for the same save. A user data source named "Load" is reset
 * before loading and written again after an update. After an add or delete, the item name and unit
 * of measure fields are blanked.
 */
using CylaLia.Core.Config;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try so the finally block can unfreeze it on every path,
            // including the early return and any exception.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads values from the
                // form and writes values back to it.
                form.Freeze(true);
                IItemIngredientData udo = UdoFactoryClass.CreateDocument(string.Empty,
                                                          ObjectTypes.Pf_ItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);

                // A false result means the pre-add check rejected the data. The document's
                // ErrorDescription is shown, and bubbling is stopped so the add is not carried
                // out.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            { form.Freeze(false); }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so the after-update handler can load
                // this same document back into the form. There is no finally block here, so on
                // success the form stays frozen until OnFormDataUpdateAfter unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty,
                                                          ObjectTypes.Pf_ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // This failure path unfreezes the form itself, because a cancelled update
                    // never reaches OnFormDataUpdateAfter.
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists. The empty catch turns this into an
                // ensure-exists step.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception)
            { }  

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This releases the freeze left in place by OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // This overwrites the value that OnFormDataLoadBefore sets to "0". Any failure is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (System.Exception)
            { }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IItemIngredientData udo = UdoFactoryClass.CreateDocument(string.Empty,
                                                          ObjectTypes.Pf_ItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be removed. When it returns false, the
                // reason is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is filled from the form and then written straight back, so the form
                // shows whatever the document computes from the loaded record.
                IItemIngredientData udo = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.Pf_ItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // Forms in view mode are left unchanged. Any other mode is set to OK mode so the
                // freshly loaded record does not count as edited.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled. Other forms pass through untouched.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application object instead of through
            // CurrentForm.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Item throws when "Load" does not exist yet. The catch then creates the source as
                // a short number of size 5 and sets it to "0". Either way, the value is "0" before
                // the load.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            // This runs after the base handler, so the blanking happens once the add has
            // completed.
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);

        }

        /// <summary>
        /// Empties the ItmNme and ItmUom user data sources. Any failure, such as a missing data
        /// source, is swallowed, and the form is still unfrozen.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                DataSource dataSources = form.DataSources;
                UserDataSources uds = dataSources.UserDataSources;
                UserDataSource uItmNme = uds.Item("ItmNme");
                UserDataSource uItmUom = uds.Item("ItmUom");

                uItmNme.ValueEx = "";
                uItmUom.ValueEx = "";

                // The COM wrappers are released right away, in reverse order of acquisition,
                // instead of being left for the garbage collector.
                Marshal.ReleaseComObject(uItmUom);
                Marshal.ReleaseComObject(uItmNme);
                Marshal.ReleaseComObject(uds);
                Marshal.ReleaseComObject(dataSources);
            }
            catch
            {

            }
            finally
            {
                form.Freeze(false);
            }

        }

    }
}
