/*
 * Handles SAP Business One form data events for the ingredient master data form. Before an add,
 * update or delete, it builds an ingredient document from the form's current contents so the
 * document's own checks can veto the operation, and after a load or update it refills the form
 * from a document. A veto shows a status bar error and sets the bubble flag to false so the
 * operation does not proceed. Update spans two events: the Before handler stores the form and
 * document in fields and leaves the form frozen on success, and the After handler reuses that
 * document, refills the form and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Documents.Capacities;
using SAPbouiCOM;
using CylaLia.Core.UDF;
using CylaLia.Core.UI.Forms;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter. The other handlers
        /// declare locals with the same names, so only the update pair shares this state.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        private IIngredientMasterData tempUdo;

        public IngredientMasterDataDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The document starts from an empty key and is then filled from the form, so it
                // reflects unsaved edits. A false result from LoadToFormBeforeAdd vetoes the add,
                // and the reason is read from ErrorDescription.
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boIngredientMD) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);                
            }
            finally
            {
                // The finally block unfreezes the form on every path, including a veto or an
                // exception.
                tempForm.Freeze(false);
            }
            // The base handler still runs after a veto; only the bubble flag carries the
            // cancellation.
            base.OnFormDataAddBefore(ref businessObjectInfo);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Assigns the fields rather than locals, so OnFormDataUpdateAfter works on this same
            // form and document.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boIngredientMD) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
					// The form is unfrozen only on a veto or an exception. On success it stays
					// frozen until OnFormDataUpdateAfter unfreezes it, so the two handlers must
					// run as a pair.
					tempForm.Freeze(false);					
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when the "Load" source does not exist yet. The catch then adds it as
                // a short number of size 5 and sets the value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            // Refills the form from the document stored by OnFormDataUpdateBefore. If that handler
            // did not run first, tempUdo is null and the call throws. The exception lands in the
            // catch, which still unfreezes the form and reports the error.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            base.OnFormDataUpdateAfter(ref businessObjectInfo);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boIngredientMD) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // CanDelete judges the document built from the form's values, and false vetoes the
                // delete.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);                
            }
            finally
            {
                tempForm.Freeze(false);
            }
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boIngredientMD) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // After the refill, view mode is left as it is and any other mode is set to OK
                // mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load failures are reported and registered, but the bubble flag is left
                // unchanged, so the load is not vetoed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
            base.OnFormDataLoadAfter(ref businessObjectInfo);
        }

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events whose FormTypeEx equals the string given to EnableEvent are handled by
			// this class.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
		}

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Here the base handler runs first, unlike the other handlers, which call it last.
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                // Uses the same create-if-missing pattern as OnFormDataUpdateAfter, but sets the
                // value to 0 before each load.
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
