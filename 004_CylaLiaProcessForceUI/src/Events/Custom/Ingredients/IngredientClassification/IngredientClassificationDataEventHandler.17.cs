/*
 * Links the SAP Business One form of type DORBEFEN_IgdClass to an ingredient classification
 * document created by UdoFactoryClass. Before add, update and delete, the handler fills a new
 * document from the form and lets it validate. A failed check shows a status-bar error and calls
 * SetBubbleEvent(false). After load and after update, the document is written back into the form
 * with LoadToForm. Update is split across two events that share the tempForm and tempUdo fields,
 * so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {
        }

        #region Handle Add

        /// <summary>
        /// Freezes the form, copies its data into a new document and asks LoadToFormBeforeAdd to
        /// approve it. If that returns false or anything throws, the error is shown and
        /// SetBubbleEvent(false) is called. The finally block unfreezes the form on every path,
        /// including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var CTsupplierBean = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctIngredientClassification) as IIngredientClassification;
                (CTsupplierBean as UIUDOBean).LoadFromForm(form);
                if (!(CTsupplierBean as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // The message key is shown together with the document's own ErrorDescription,
                    // so the user sees the reason the document gave.
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", CTsupplierBean.ErrorDescription);
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Handle Add

        #region Handle After Add

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion Handle After Add

        #region Handle Update

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter. It holds the form
        /// looked up through the application's Forms collection by FormUID, not CurrentForm.
        /// </summary>
        private SAPbouiCOM.Form tempForm = null;

        /// <summary>
        /// The document built from the form before the update. OnFormDataUpdateAfter loads it back
        /// into tempForm, so both values must come from the same update.
        /// </summary>
        private CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification tempUdo;

        /// <summary>
        /// Unlike add and delete, this step does not freeze the form, while OnFormDataUpdateAfter
        /// unfreezes tempForm. An early return on a failed check still leaves tempForm and tempUdo
        /// assigned.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctIngredientClassification) as API.Documents.Ingredients.IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        #endregion Handle Update

        #region Handle After Update

        /// <summary>
        /// Uses three independent try blocks, so a failure in one does not skip the others. The
        /// "Load" user data source is added, the saved document is written into tempForm, and then
        /// "Load" is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the data source is swallowed, and no message is shown
                // for it.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Freeze(false) is called on both the success and the catch path, so tempForm is
                // unfrozen even when LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex2)
            {
                tempForm.Freeze(false);
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex2.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex2.Message, true, ex2);
            }
            try
            {
                // This writes through tempForm, while the Add above used CurrentForm. Failures
                // here are ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        #endregion Handle After Update

        /// <summary>
        /// Follows the add pattern, but the check is the document's CanDelete rather than a
        /// form-load method.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var CTsupplierBean = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctIngredientClassification) as IIngredientClassification;
                (CTsupplierBean as UIUDOBean).LoadFromForm(form);
                if (!CTsupplierBean.CanDelete())
                {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", CTsupplierBean.ErrorDescription);
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the document from the just-loaded form and writes it straight back, so the
        /// document's LoadToForm runs on every load. Errors are shown and registered, but
        /// SetBubbleEvent is not called.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var CTsupplierBean = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctIngredientClassification) as IIngredientClassification;
                (CTsupplierBean as UIUDOBean).LoadFromForm(form);
                (CTsupplierBean as UIUDOBean).LoadToForm(form);
                // A form in view mode stays read-only. Any other mode, such as add or update, is
                // set to OK mode, so the loaded record is not marked as changed.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_IgdClass" are handled, matching the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so a FormTypeEx that differs only in
            // letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
