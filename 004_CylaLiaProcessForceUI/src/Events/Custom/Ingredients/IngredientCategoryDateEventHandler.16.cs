/*
 * Checks ingredient category records and syncs them back onto their form around SAP Business One
 * data events. Each handler builds a fresh ingredient category document through the UDO factory
 * and fills it from the form with LoadFromForm. It then either validates that document (add,
 * update, delete) or writes it back onto the form (after load, after update). When a
 * before-handler rejects the data or hits an exception, it shows a status-bar error and clears the
 * bubble flag so the operation stops. OnFormDataUpdateAfter reuses the tempForm and tempUdo values
 * stored by OnFormDataUpdateBefore, so the before-handler must run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Validates a new record before it is added. LoadToFormBeforeAdd returns false when the
        /// document rejects the form data; its ErrorDescription is shown and the add is cancelled.
        /// An exception also cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Suspends redraw while the document works with the form; the matching
                // Freeze(false) sits in the finally block, so it runs on success, rejection and
                // exception alike.
                oForm.Freeze(true);

                var oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)oDoc).LoadFromForm(oForm);

                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)oDoc).LoadToFormBeforeAdd(oForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { oDoc.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Runs the same check as the add path, but through LoadToFormBeforeUpdate. The form and
        /// document go into tempForm and tempUdo instead of locals because OnFormDataUpdateAfter
        /// reads them after the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes tempUdo's values back onto tempForm once the update has gone through. Each of the
        /// three steps has its own try block, so a failure in one does not skip the others.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source named Load with length 1. On later updates
                // it already exists, so Add throws and the empty catch ignores the error, leaving
                // the existing source in use.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) appears both here and in the catch block, so the form is unfrozen
                // whether or not LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Sets Load to "1" after the reload; any failure here is ignored by the empty
                // catch.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Asks the document, filled from the current form, whether the record may be removed. When
        /// CanDelete returns false, its ErrorDescription is shown and the delete is cancelled; an
        /// exception cancels it as well.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                var oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)oDoc).LoadFromForm(oForm);

                if (!oDoc.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { oDoc.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Refills a document from the freshly loaded form and writes it straight back with
        /// LoadToForm. Errors are only reported and logged here; the bubble flag is not touched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                var oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)oDoc).LoadFromForm(oForm);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)oDoc).LoadToForm(oForm);

                // View mode is left unchanged. Any other mode is reset to OK mode, so values
                // written by LoadToForm are not left showing as unsaved edits.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Accepts an event only when the form's FormTypeEx equals the identifier given in
        /// EnableEvent; events from any other form are passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
