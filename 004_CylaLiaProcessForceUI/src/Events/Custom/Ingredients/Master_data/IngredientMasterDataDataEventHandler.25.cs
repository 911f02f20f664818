/*
 * Handles SAP Business One data events for forms of type DORBEFEN_IgdMasterData by passing each
 * one through an ingredient master data document built by the factory. Before an add, update or
 * delete, the document is filled from the form and checked. A failed check shows a status bar
 * error and cancels the action. An update is split across two calls that share the tempForm and
 * tempUdo fields: the before handler builds the document and freezes the form, and the after
 * handler writes the document back and thaws the form. A form user data source named Load is set
 * to "0" before a load and to "4" after an update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler :  ApplicationDataEvent
    {
        #region Add

        /// <summary>
        /// Fills a new document from the form, and refuses the add with the document's
        /// ErrorDescription unless LoadToFormBeforeAdd returns true.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the screen from redrawing while the document reads and writes the
                // form. The finally block thaws it on every path, including errors.
                form.Freeze(true);
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Passing false to SetBubbleEvent stops SAP from carrying out the add.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion

        #region Update
        /// <summary>
        /// Unlike add and delete, this has no finally block. On success the form stays frozen until
        /// OnFormDataUpdateAfter thaws it, which is why the form and document are kept in fields
        /// rather than locals.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    // Thawed here because a cancelled update is not followed by the after handler
                    // that would otherwise thaw it.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Uses the tempForm and tempUdo that OnFormDataUpdateBefore set for this same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";

            }
            catch
            {
                // Reached when reading the Load source throws, for instance because the form does
                // not have it yet. It is added as a short number of length 5 and then given the
                // same value.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }


            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Thaws the form frozen in OnFormDataUpdateBefore. The catch also thaws it, so a
                // failed write-back does not leave the form frozen.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Refuses the delete when CanDelete returns false on the document filled from the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// After a record loads, the document reads the form and then writes itself back, so
        /// whatever LoadToForm sets is applied on top of the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // A form in add or update mode ends in OK mode, marking the record as unchanged,
                // while view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        /// <summary>
        /// Only forms whose FormTypeEx equals DORBEFEN_IgdMasterData are handled, which is the same
        /// string given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        /// <summary>
        /// Runs the base handling first and then resets Load to "0". It creates the source when the
        /// lookup throws, as OnFormDataUpdateAfter does.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";

            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }
    }
}
