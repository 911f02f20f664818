/*
 * Handles data events of the SAP Business One nutrient form by building a nutrient document,
 * filling it from the form and letting it check or write back its values. Before add and update, a
 * false result from the document cancels the event. Before delete, the document's CanDelete
 * decides. After load, the form is rewritten from a fresh document. Update spans two calls:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, which
 * OnFormDataUpdateAfter reads, so the after handler depends on the before handler having run
 * first. Errors go to the status bar and ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {

        }

        /// <summary>
        /// A false result from LoadToFormBeforeAdd, or any exception, calls SetBubbleEvent(false)
        /// so the add does not go ahead. The finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;

                (tmp as UIUDOBean).LoadFromForm(form);
                if (!(tmp as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tmp).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
         
        }

        /// <summary>
        /// The form and document are kept in fields rather than locals because
        /// OnFormDataUpdateAfter writes this same document back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // When LoadToFormBeforeUpdate returns false, the document's ErrorDescription is
                // shown and the update is stopped.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates a one-character "Load" user data source. Any exception from Add is
                // ignored, so the write-back below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception ) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the error path.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex )
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Marks "Load" as "1" only after the write-back has been tried, and ignores any
                // failure.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception ) { }
        }

        /// <summary>
        /// Deletion is cancelled when CanDelete returns false for the document built from the
        /// current form, or when any step throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;

                (udo as UIUDOBean).LoadFromForm(form);
                if (!((IUDOBean)udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a record is loaded. A fresh document reads the form and writes itself
        /// straight back to it, and load errors are only reported, never cancelling anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;

                (tmp as UIUDOBean).LoadFromForm(form);
                (tmp as UIUDOBean).LoadToForm(form);
                // View mode is left as it is, and any other mode becomes OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx is exactly "DORBEFEN_Nutrient".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
