/*
 * Handles SAP Business One form data events for ingredient daily value forms, routing the form's
 * contents through a document object created by UdoFactoryClass. Each handler fills a new document
 * from the form with LoadFromForm, then lets it validate the record or write values back. A failed
 * check or an exception shows a status bar error and calls SetBubbleEvent(false), which cancels
 * SAP's add, update or delete. Update is split across two calls that share the tempForm and
 * tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. Errors are also
 * registered with ExceptionHandler.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {

        public IngredientDailyValueDataEvent()
            : base()
        {

        }


        #region Add


        /// <summary>
        /// Asks a document built from the form, through LoadToFormBeforeAdd, whether the add may
        /// proceed; a false result or any exception cancels it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are read and written; the finally
                // block unfreezes it on every path, including errors.
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Unfreezes the form once SAP has finished the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);           
        }

        #endregion Add

        #region Update

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form, and it keeps the form and
        /// document in fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               
                // The fields are overwritten on each update, so the after handler uses the
                // document from the latest before call.
                tempForm = businessObjectInfo.CurrentForm;                
                
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);


                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adds a user data source named Load; the empty catch ignores the failure, for example
            // when an earlier update already added it.
            try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); }
            catch { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            // Marks Load as "1" once the write-back has run; any failure here is ignored.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
            catch { }
        }

        #endregion Update

        #region Remove 

        /// <summary>
        /// The delete goes ahead only if CanDelete on the loaded document returns true; otherwise
        /// its ErrorDescription is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Remove

        #region Load 

        /// <summary>
        /// After SAP loads a record, round-trips it through the document so that LoadToForm can
        /// fill the form from the document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // Forms not in view mode are reset to OK mode, so the values just written are not
                // treated as unsaved edits.
                if ((form.Mode != BoFormMode.fm_VIEW_MODE))
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception e)
            {
                // Load errors are shown and logged but nothing is cancelled, because the load has
                // already taken place.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Load

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_IdgDV are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }



    }
}
