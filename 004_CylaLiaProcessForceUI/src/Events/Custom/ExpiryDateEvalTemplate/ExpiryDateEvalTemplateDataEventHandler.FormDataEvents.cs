using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    /// <summary>
    /// UDO version of <see cref="ExpiryDateEvalTemplateDataEventHandler"/>
    /// </summary>
#if ExpDate
    [EnableEvent("DORBEFEN_EvalTemplate")]
    [LogAttribute]
    internal class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BoExpiryDateEvalTemplate) as IExpiryDateEvalTemplate);
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form,true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BoExpiryDateEvalTemplate) as IExpiryDateEvalTemplate);
            Form form = null;
            form = businessObjectInfo.CurrentForm;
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);

                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            IExpiryDateEvalTemplate Template = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BoExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (Template as UIUDOBean).LoadFromForm(form);

                (Template as UIUDOBean).LoadToFormAfterLoad(form);        
            }
            catch
            {
                throw;
            }
            finally
            {
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }


    }
#endif
}
