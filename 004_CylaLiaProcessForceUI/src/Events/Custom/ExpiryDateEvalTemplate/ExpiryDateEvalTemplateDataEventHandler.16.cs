/*
 * Moves data between the expiry date evaluation template form and a document object made by the
 * UDO factory, around add, update and load events. Before an add or update, a fresh document is
 * stored in the bomUDO field, filled from the form and checked, and any failure goes to
 * SetBubbleEvent with false and the error text. After a successful update, that same stored
 * document writes its values back, so update-before must run on this instance first.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;


namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Each add creates a new document, replacing whatever the field held from an
                // earlier event.
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redrawing while fields are read and written, and the
                    // finally block unfreezes even when loading throws.
                    form.Freeze(true);
                    (bomUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                    // When LoadToFormBeforeAdd returns false, the document's ErrorDescription
                    // becomes the message handed to SetBubbleEvent.
                    if(!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    
                }
                catch (Exception e)
                {
                    // An exception here is reported through the same SetBubbleEvent call rather
                    // than propagating.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }


            }
            catch (System.Exception)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same steps as the add handler, checked by LoadToFormBeforeUpdate; the
                // update-after handler writes back the document stored here.
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                    if(!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }


            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // After a failed update nothing is written back and the form mode is left
                    // unchanged.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as API.Core.UIUDOBean).LoadToForm(form);
                        // Set after LoadToForm so the form shows OK mode once the values have been
                        // written.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        try
                        {
                            // If reading the "Load" source throws for any reason, such as it not
                            // existing yet, the catch adds it as a short number and sets it.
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
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A local variable, not the field, so loading a record leaves the document stored
                // by the add and update handlers unchanged.
                var bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as API.Core.UIUDOBean).LoadFromForm(form);
                    (bomUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs in finally, so a form left in update mode while loading, even by a
                    // throwing load, is returned to OK mode.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }

                    form.Freeze(false);
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This handler receives events only for forms of type DORBEFEN_EvalTemplate.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String Equals is an ordinal, case-sensitive match, so only the exact form type is
            // handled.
            try
            {
                // Event will be handled if form is of type DORBEFEN_EvalTemplate
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
