/*
 * Handles SAP Business One data events for the "DORBEFEN_EvalTemplate" form by moving its values
 * through a document object from the factory. Before add and update, the object is filled from the
 * form and its before-save step runs; on failure the event is cancelled with the object's error
 * text. The object made in OnFormDataUpdateBefore is kept in bomUDO and reused by
 * OnFormDataUpdateAfter, so the two must run in that order. The form stays frozen while values
 * move.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    /// <summary>
    /// The event name given here matches the form type that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {

        }
        /// <summary>
        /// Sets the bubble flag to false with a message, which in the SAP Business One SDK stops
        /// the add, when the before-add step fails or any exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Overwrites bomUDO with a new object on each call.
            bomUDO=API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEVLT) as IExpiryDateEvalTemplate;
            SAPbouiCOM.Form form =  businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while many fields are written, and the finally block
                // unfreezes the form even after an exception.
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The object made here stays in bomUDO, and OnFormDataUpdateAfter writes it back to
            // the form.
            bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEVLT) as IExpiryDateEvalTemplate;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Freezing happens before the try, so the finally only unfreezes a form that was
            // frozen.
            form.Freeze(true);
            try
            {
                // After a failed update the form is left unchanged.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the user data source "Load" does not exist yet; the
                        // catch then adds it as a short number and sets the same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // A local object is used here, so loading a record leaves bomUDO unchanged between the
            // update events.
            IExpiryDateEvalTemplate evalTemplate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEVLT) as IExpiryDateEvalTemplate;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (evalTemplate as UIUDOBean).LoadFromForm(form);
                (evalTemplate as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Switches update mode back to OK, even when loading throws.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_EvalTemplate" are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }
}
