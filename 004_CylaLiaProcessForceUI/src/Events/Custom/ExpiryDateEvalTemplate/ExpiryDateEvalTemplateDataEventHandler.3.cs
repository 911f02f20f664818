/*
 * Handles SAP Business One data events for forms of type DORBEFEN_EvalTemplate, using document
 * objects created by the UDO factory. Before an add or update, the form's values are read into a
 * new object held in the bomUDO field, and that object's before-add or before-update check decides
 * whether the event continues. After a successful update, the same bomUDO writes itself back to
 * the form. After a load, a separate local object reads and rewrites the form. Each handler
 * freezes the form while it works.
 */
#pragma warning disable
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.BusinessObjects;
using CylaLia.Core.Controls;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using Messages = CylaLia.ProcessForce.UI.Resources.Messages;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateDataEventHandler: ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // bomUDO is replaced on every add, so values from an earlier event are not reused.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_EvalTemplate) as IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and shows the object's ErrorDescription.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, and its message is shown.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // The unfreeze is in finally so the form is released even after a failure.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // OnFormDataUpdateAfter writes back the object stored here, so it depends on this
            // handler having run first for the same update.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_EvalTemplate) as IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the update with the object's ErrorDescription.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            form.Freeze(true);
            try
            {
                // A failed update leaves the form untouched.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);

                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the "Load" source does not exist yet; the catch adds it
                        // with value 5 and then sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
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
            // A local object is used here, so bomUDO is not changed by a load.
            IExpiryDateEvalTemplate tppl =  CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_EvalTemplate) as IExpiryDateEvalTemplate;            
            Form form = businessObjectInfo.CurrentForm;

            form.Freeze(true);
            try
            {
                (tppl as UIUDOBean).LoadFromForm(form);
                (tppl as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                // The exception is rethrown, and the finally block still resets the mode and
                // unfreezes.
                throw;
            }
            finally
            {
                // If loading left the form in update mode, it is set back to OK mode.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is exactly this string are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");           
        }
        
    }
}
