/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_IdgDV" by building an
 * ingredient daily value master record from the form through the UDO factory. Before an add,
 * update or delete, that record runs a check. If the check fails or anything throws, the event is
 * cancelled with SetBubbleEvent(false) and an error is shown on the status bar. After a load or an
 * update, the record is written back into the form. An update spans two events that share the
 * tempForm and tempUdo fields: OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter reuses
 * them. This means the after handler relies on the before handler having run first.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent()
        {
        }

        /// <summary>
        /// Copies the form's values into a fresh record and asks LoadToFormBeforeAdd to validate
        /// it. A false result cancels the add and shows the record's ErrorDescription, and any
        /// exception also cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form saForm = businessObjectInfo.CurrentForm;
            IIngredientDailyValueMasterData masterRecord;
            try
            {
                // Freezing stops redraws while the form is read and written. The finally block
                // unfreezes it on every exit, including the early return and the catch.
                saForm.Freeze(true);

                masterRecord = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (masterRecord as UIUDOBean).LoadFromForm(saForm);

                if (!(masterRecord as UIUDOBean).LoadToFormBeforeAdd(saForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)masterRecord).ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                saForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unfreezes the form once the add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It keeps the form
        /// and the record in fields so OnFormDataUpdateAfter can write the same record back after
        /// the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
                // Adds a "Load" user data source before the reload. Any failure here is swallowed,
                // such as when the source already exists from an earlier update on the same form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Sets "Load" to "1" only after the reload has been attempted. Failures are
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the record from the form and asks CanDelete whether deletion is allowed. A false
        /// result or an exception cancels the delete and reports ErrorDescription or the exception
        /// message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form saForm = businessObjectInfo.CurrentForm;
            IIngredientDailyValueMasterData masterRecord;

            try
            {
                saForm.Freeze(true);
                masterRecord = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (masterRecord as UIUDOBean).LoadFromForm(saForm);

                if (!((IUDOBean)masterRecord).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)masterRecord).ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                saForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds it from the form and writes it back. Exceptions are only
        /// reported, since a load cannot be cancelled here.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form saForm = businessObjectInfo.CurrentForm;
            try
            {
                saForm.Freeze(true);

                var masterRecord = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (masterRecord as UIUDOBean).LoadFromForm(saForm);
                (masterRecord as UIUDOBean).LoadToForm(saForm);
                // Puts the form into OK mode after the write-back unless it is in view mode, which
                // is left unchanged.
                if (saForm.Mode != BoFormMode.fm_VIEW_MODE)
                    saForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                saForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to the form type named in the EnableEvent attribute. Every
            // other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
