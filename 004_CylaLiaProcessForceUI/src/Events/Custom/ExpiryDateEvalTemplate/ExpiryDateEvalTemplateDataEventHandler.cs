/*
 * Handles the data events of the form whose type is "DORBEFEN_EvalTemplate", passing each through
 * an expiry date evaluation template document built by a factory. Before an add or update, the
 * handler copies the form into the document and lets the document check and adjust the form,
 * cancelling the event with the document's error text if that fails. The document created before
 * an update is kept in the shared field bomUDO and reused after a successful update to refresh the
 * form. After a load, a separate document instance refreshes the form. Each handler freezes the
 * form while it works.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.API.Settings;
using CylaLia.ProcessForce.API.Documents.UDT.Employees;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Constants;
using CylaLia.ProcessForce.API.Documents.PPForm;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Configuration.ProductionFormRendererSettingsForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    /// <summary>
    /// The form type here must match the string tested in HandleEvent, or the handler will not take
    /// the events.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The instance is stored in the shared field, not a local, so that
                // OnFormDataUpdateAfter can read it later.
                bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ExpiryDateEvalTemplate) as CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;

                SAPbouiCOM.Form formCurrent = businessObjectInfo.CurrentForm;
                try
                {
                    formCurrent.Freeze(true);
                    ((UIUDOBean)bomUDO).LoadFromForm(formCurrent, true);
                    // A false result means the document rejected the form data. Its
                    // ErrorDescription is passed with false to SetBubbleEvent so the add does not
                    // go ahead.
                    if (!((UIUDOBean)bomUDO).LoadToFormBeforeAdd(formCurrent))
                        SetBubbleEvent(false, ((IUDOBean)bomUDO).ErrorDescription);                                            
                }
                catch (Exception ex)
                {
                    // An exception while reading or checking the form does not propagate. It
                    // cancels the event and shows the exception message instead.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading or
                    // checking throws.
                    formCurrent.Freeze(false);
                }                
            }
            catch (Exception ex)
            {
                throw;
            }
        
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ExpiryDateEvalTemplate) as CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;

                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    ((UIUDOBean)bomUDO).LoadFromForm(frm, true);
                    // This mirrors the add path but uses the update check. The resulting bomUDO is
                    // the one OnFormDataUpdateAfter relies on.
                    if (!((UIUDOBean)bomUDO).LoadToFormBeforeUpdate(frm))
                        SetBubbleEvent(false, ((IUDOBean)bomUDO).ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
                
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
                frm.Freeze(true);
                try
                {
                    // This only runs when the update succeeded. It uses whatever bomUDO the last
                    // before-handler stored, so it depends on OnFormDataUpdateBefore having run
                    // first for this form.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((UIUDOBean)bomUDO).LoadToForm(frm);
                        frm.Mode = BoFormMode.fm_OK_MODE;
                        // This sets the "Load" user data source to "5". If reading the item
                        // throws, the source is added as a short number and the value is then set.
                        try { frm.DataSources.UserDataSources.Item("Load").Value = "5"; } catch { frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); frm.DataSources.UserDataSources.Item("Load").Value = "5"; }
                    }
                }
                finally
                {
                    frm.Freeze(false);
                }
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new local instance is used here, so a load does not replace the bomUDO kept
                // for the update path.
                CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate sdoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ExpiryDateEvalTemplate) as CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

                frm.Freeze(true);
                try
                {
                    ((UIUDOBean)sdoc).LoadFromForm(frm);
                    ((UIUDOBean)sdoc).LoadToFormAfterLoad(frm);                    
                }                
                catch
                {
                    throw;
                }                
                finally 
                {
                    // If writing values during the load left the form in update mode, it is put
                    // back into OK mode so the freshly loaded record is not treated as edited.
                    if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                        frm.Mode = BoFormMode.fm_OK_MODE;
                    frm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive. Events from any other form type return
            // false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }
}
