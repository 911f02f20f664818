/*
 * Checks and refreshes nutrient records as the form adds, updates, deletes and loads them. Each
 * handler builds a nutrient document through UdoFactoryClass and fills it from the form with
 * LoadFromForm. It then either runs the document's checks or writes the document back into the
 * form. In the before handlers, a failed check or an exception shows a status bar error and
 * cancels the event with SetBubbleEvent(false). OnFormDataUpdateBefore and OnFormDataUpdateAfter
 * share the tempForm and tempUdo fields, so the after handler relies on the before handler having
 * run first.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler() : base() { }

        /// <summary>
        /// LoadToFormBeforeAdd returns false when the document rejects the data. The add is then
        /// cancelled and the document's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while it is read; the finally block unfreezes it even when
                // an exception is thrown.
                frm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ONUTR) as INutrient;
                (udo as UIUDOBean).LoadFromForm(frm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean) udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                // An exception cancels the add as well, so the add does not go ahead after a
                // failure.
                SetBubbleEvent(false);
            }

            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These values are kept in fields rather than locals because OnFormDataUpdateAfter
                // reuses the same form and document. Unlike the add handler, this one does not
                // freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ONUTR) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean) tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This adds a user data source named "Load". The empty catch lets the handler carry on
            // when Add throws, so the reload below still runs.
            try
            {
                ((SAPbouiCOM.IUserDataSources)tempForm.DataSources.UserDataSources).Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {

            }

            // The checked document is written back into the form after the update. Freeze(false)
            // is called on both the success path and the error path.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }

            try
            {
                // "Load" is set to "1" once the reload has finished. As with the Add above, any
                // failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {

            }
         }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ONUTR) as INutrient;
                (udo as UIUDOBean).LoadFromForm(frm);
                // CanDelete decides whether the record may be removed. When it returns false, the
                // delete is cancelled and the document's reason is shown.
                if (!((IUDOBean) udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean) udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, its data goes through a document and back: LoadFromForm reads the
        /// form, then LoadToForm writes the document's values into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ONUTR) as INutrient;
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToForm(frm);

                // Writing the values back can change the form, so OK mode is restored. View mode
                // is left alone so that read-only forms stay read-only.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                // Load errors are only reported; this after event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler runs only for forms whose FormTypeEx equals "DORBEFEN_Nutrient", the
            // same ID given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
