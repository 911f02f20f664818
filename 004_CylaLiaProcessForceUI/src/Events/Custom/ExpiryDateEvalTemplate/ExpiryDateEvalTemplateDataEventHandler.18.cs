/*
 * Keeps a form of type DORBEFEN_EvalTemplate in sync with an expiry-date evaluation template
 * document built by UdoFactoryClass. Before add and update, each handler builds a fresh document,
 * reads the form into it and lets it check and write back to the form. If that check fails, the
 * event is cancelled with the document's error text. After a successful update, the document kept
 * in the bomUDO field is written back to the form. Load events use their own separate document.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Runs before an add is saved. It fills a new document from the form and calls
        /// LoadToFormBeforeAdd. A false result cancels the add through SetBubbleEvent(false, …),
        /// showing the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.CCT_PF_ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form redrawing while data is copied. The finally block
                    // unfreezes it on every path, including caught exceptions.
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are not passed on. Any exception cancels the add and shows its
                    // message instead.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Works like the add handler, but calls LoadToFormBeforeUpdate. This document is
                // stored in the field that OnFormDataUpdateAfter reads later, and each new update
                // replaces it.
                bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.CCT_PF_ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler creates no document of its own. It depends on
                // OnFormDataUpdateBefore having set bomUDO earlier in the same handler instance.
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);

                try
                {
                    // A failed update leaves the form unchanged, apart from the freeze and
                    // unfreeze.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);

                        // After writing the saved data back, the form is put into OK mode.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when the "Load" user data source does not exist yet. The
                            // catch then adds it as a short number and sets it to 5.
                            form.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "5";
                        }

                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is a local variable, not the field. Loading a record therefore never
                // replaces the document that OnFormDataUpdateAfter uses.
                var bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.CCT_PF_ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    (bomUDO as UIUDOBean).LoadFromForm(form);
                    (bomUDO as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception e)
                {
                    throw;
                }

                finally
                {
                    // If copying data during the load put the form into update mode, it is reset
                    // to OK mode.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            try
            {
                // Only this form type is handled, the same one named in EnableEvent. String.Equals
                // compares ordinally, so the case must match exactly.
                result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            }
            catch (Exception e)
            {
                throw;
            }
            return result;
        }
    }
}
