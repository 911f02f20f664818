/*
 * Hooks the data events of the DORBEFEN_IgdMasterData form and checks each add, update and delete
 * through an ingredient master data document before the platform acts on it. Each handler builds a
 * fresh document from the factory, fills it from the form with LoadFromForm and asks it either to
 * validate or to write values back. If a check fails, or an exception is thrown, the handler shows
 * a status bar error and calls SetBubbleEvent(false) so the action does not go ahead. The update
 * pair shares the form and document through tempForm and tempUdo, so OnFormDataUpdateAfter relies
 * on OnFormDataUpdateBefore having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public IngredientMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is saved; LoadToFormBeforeAdd returning false cancels the add, and
        /// the finally block releases the freeze on every path, early returns included.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                // A new document is created on each call from an empty code, so nothing carries
                // over from earlier events.
                IIngredientMasterData  tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoObjectTypeUIUDO) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(Form);
                

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Saves the form and document into the shared fields for OnFormDataUpdateAfter. On success
        /// the form is left frozen and OnFormDataUpdateAfter unfreezes it; only the failure paths
        /// unfreeze it here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoObjectTypeUIUDO) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update, and the document's ErrorDescription is shown
                // as the reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                    return;

                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
                return;

            }
        }

        /// <summary>
        /// Runs after a successful update, using the form and document that OnFormDataUpdateBefore
        /// stored.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If the Load user data source is missing, Item throws, and the catch creates it
                // as a short number of size 5 before setting the same value.
                tempForm.DataSources.UserDataSources.Item(@"Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            // Writes the stored document back to the form and ends the freeze begun in
            // OnFormDataUpdateBefore. On an exception the freeze is still released and the error
            // is logged, but the update is not cancelled.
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
        }

        /// <summary>
        /// Lets the document's CanDelete decide whether the delete goes ahead; a false result
        /// cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IIngredientMasterData tempIgd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoObjectTypeUIUDO) as IIngredientMasterData;
                (tempIgd as UIUDOBean).LoadFromForm(Form);

               
                if (!tempIgd.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempIgd.ErrorDescription);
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
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the form is read into a new document and written straight back, so
        /// the document's own form logic is applied to the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IIngredientMasterData tempIgd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoObjectTypeUIUDO) as IIngredientMasterData;
                (tempIgd as UIUDOBean).LoadFromForm(Form);
                (tempIgd as UIUDOBean).LoadToForm(Form);
                

                // Forms in view mode keep that mode; any other mode is set to OK after the
                // write-back.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_IgdMasterData form type are handled, the same name given
        /// in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }
        /// <summary>
        /// Runs the base handling first, then sets Load to "0" before each load. It uses the same
        /// create-on-missing fallback as OnFormDataUpdateAfter, which sets it to "4".
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(@"Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }
    }
}
