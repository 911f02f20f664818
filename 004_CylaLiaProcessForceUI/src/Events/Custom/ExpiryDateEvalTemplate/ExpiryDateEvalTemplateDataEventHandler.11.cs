/*
 * Handles data events of the DORBEFEN_EvalTemplate form for the expiry date evaluation template
 * document. Before an add or update, it gets a fresh template object from the factory and stores
 * it in bomUDO. It then fills that object from the form and lets it write back to the form,
 * passing false and an error message to SetBubbleEvent on failure. After a successful update, that
 * same bomUDO is written back to the form, so that handler relies on an earlier Before handler
 * having set it. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    /// <summary>
    /// The event name here matches the form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoEvalTemplate) as IExpiryDateEvalTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while it is read and written; the
                    // finally block unfreezes it even when an exception was caught.
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form);
                    // A false result passes false and the object's error description to
                    // SetBubbleEvent. An exception takes the same path with its message instead of
                    // propagating.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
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
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoEvalTemplate) as IExpiryDateEvalTemplate;
                var form = businessObjectInfo.CurrentForm;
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
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // Nothing is written back when the update did not succeed, but the form is
                    // still unfrozen in finally.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // If Item throws because no "Load" data source exists yet, the catch
                            // adds it as a short number with value 5 and sets it again. Either way
                            // the form ends with "Load" equal to "5".
                            form.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A local object is used here, so a load does not replace the bomUDO that
                // OnFormDataUpdateAfter reads.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoEvalTemplate) as IExpiryDateEvalTemplate;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);

                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // This runs in finally, so even after an exception a form left in update mode
                    // is set back to OK mode before it is unfrozen.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_EvalTemplate are handled; any other form
                // type returns false.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
