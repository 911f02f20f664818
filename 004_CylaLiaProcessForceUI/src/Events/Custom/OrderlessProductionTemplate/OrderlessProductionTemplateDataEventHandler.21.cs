/*
 * Checks and syncs the orderless production template form with its business-object bean around the
 * add, update and load data events. Before an add or update, a new bean is filled from the form
 * and asked to validate and write back. A false result or an exception cancels the event through
 * SetBubbleEvent(false, message). The bean from update-before is kept in bomUDO, so the
 * update-after handler can call AfterUpdate on it and reload the form from it; update-after
 * therefore depends on update-before having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The bean is kept in the shared bomUDO field, so a later update-before replaces it.
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(frm, true);
                // A false result cancels the add, with the bean's ErrorDescription as the message
                // shown to the user.
                if (!((bomUDO as UIUDOBean).LoadToFormBeforeAdd(frm)))
                    base.SetBubbleEvent(false, (bomUDO as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally means the form is never left frozen, even when the bean
                // throws.
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(frm, true);
                // Unlike the add path, a failed update check is also passed to
                // ExceptionHandler.RegisterError as well as cancelling the event.
                if (!((bomUDO as UIUDOBean).LoadToFormBeforeUpdate(frm)))
                {
                    var eMessage = (bomUDO as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription;
                    base.SetBubbleEvent(false, eMessage);
                    ExceptionHandler.RegisterError(eMessage, true);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// This handler has no catch. A failure unfreezes the form and then reaches the caller.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);

                // A local bean is cleaned and filled from the form without the second flag. It
                // does not touch bomUDO, which the update handlers use.
                var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

                (bean as CylaLia.ProcessForce.API.Core.IUDOBean).Clean();

                (bean as UIUDOBean).LoadFromForm(frm);

                (bean as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate is told whether the update succeeded. Its exceptions are shown to the
            // user, but the form is still reloaded below.
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            var frm = businessObjectInfo.CurrentForm;

            frm.Freeze(true);
            try
            {
                // Only a successful update reloads the form from bomUDO and returns it to OK mode.
                // On failure the form stays as the user left it.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(frm);
                    frm.Mode = BoFormMode.fm_OK_MODE;

                    // The "Load" user data source is set to "1". If Item throws because the source
                    // does not exist yet, it is added as a short number of size 5 and then set.
                    try
                    {
                        frm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {

                        frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "1";

                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}
