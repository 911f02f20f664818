/*
 * Handles the expiry-date evaluation template form: one class reacts to its data events (add,
 * update, load), the other to its item events (placeholder buttons, the validation button, matrix
 * loads). Before add and before update, a fresh template document object reads the form, and its
 * LoadToFormBefore check can cancel the action with the object's error text. The object created
 * before an update stays in the bomUDO field and is reused after a successful update to refill the
 * form. The two classes share state only through the form: the "Load" user data source set after
 * an update makes the item handler cancel the next five matrix loads.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Util;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Base;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.Helpers.Validation;
using CylaLia.Core.UI.Disposable;
using CylaLia.Core.UI.Disposable.DataSources;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Disposable.Form.Item;
using System.Data;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{ 
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler() : base()
        { }

        /// <summary>
        /// Either failure cancels the add by setting BubbleEvent to false with a message:
        /// LoadToFormBeforeAdd returning false, or any exception. The form is unfrozen in finally
        /// on every path, so a failed check leaves it usable.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEET) as IExpiryDateEvalTemplate;

            Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);

                bomUDO.LoadFromForm(frm, true);

                if (!bomUDO.LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, (bomUDO).ErrorDescription);
                }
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

        /// <summary>
        /// Same flow as the add check. The bomUDO assigned here is also what OnFormDataUpdateAfter
        /// writes back to the form, so this must run first for the same update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEET) as IExpiryDateEvalTemplate;

            Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);

                bomUDO.LoadFromForm(frm, true);

                if (!bomUDO.LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, (bomUDO).ErrorDescription);
                }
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

        /// <summary>
        /// Acts only when the update succeeded. It refills the form from the object kept by
        /// OnFormDataUpdateBefore and sets OK mode, so the saved record is not left marked as
        /// changed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            frm.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    bomUDO.LoadToForm(frm);
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Arms the counter read by OnMatrixLoadBefore. If the "Load" source does
                        // not exist yet, Item throws and the catch creates it before setting the
                        // value, so after every successful update it holds 5.
                        frm.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch (Exception ex)
                    {
                        frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses a local document object rather than the bomUDO field, so loading a record does not
        /// replace the object kept for an update. The catch only rethrows, so errors still reach
        /// the caller after finally has run.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEET) as IExpiryDateEvalTemplate;
            Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);

                bomUDO.LoadFromForm(frm);
                bomUDO.LoadToFormAfterLoad(frm);
            }
            catch { throw; }
            finally
            {

                // If the form is in update mode after the load, it is set back to OK mode, so a
                // freshly loaded record does not appear as edited.
                if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    frm.Mode = BoFormMode.fm_OK_MODE;
                }
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }

    /// <summary>
    /// Item events for the same form type; its only link to the data handler is the "Load" counter.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateEventHandler : ApplicationItemEvent
    {
        private void AppendString(Form frm, string word)
        {
            var dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OEET");
            string text = dataSource.GetValue("U_Template", 0).Trim() + word;
            dataSource.SetValue("U_Template", 0, text);
            if (frm.Mode == BoFormMode.fm_OK_MODE)
            {
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "ClassBtn")
            {
                AppendString(itemEvent.CurrentForm, "%Class%");
            }
            if (itemEvent.ItemUID == "ItmBtn")
            {
                AppendString(itemEvent.CurrentForm, "%ItemCode%");
            }
            if (itemEvent.ItemUID == "MORBtn")
            {
                AppendString(itemEvent.CurrentForm, "%MORDN%");
            }
            if (itemEvent.ItemUID == "PICBtn")
            {
                AppendString(itemEvent.CurrentForm, "%PORDN%");
            }
            if (itemEvent.ItemUID == "ValBtn")
            {
                // Opens the validation form and hands it the current template text as Formula and
                // this form's UID as parent. The validation form's ValClose handler uses that UID
                // to write the checked formula back into U_Template.
                var form = FormDispatcher.Dispatch("DORBEFEN_ExpValidation").LoadForm();
                UserDataSources userDataSources = form.DataSources.UserDataSources;
                string text = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OEET").GetValue("U_Template", 0);
                userDataSources.Item("Formula").ValueEx = text;
                userDataSources.Item("parent").ValueEx = itemEvent.FormUID;
            }
        }

        /// <summary>
        /// Consumes the counter armed by OnFormDataUpdateAfter. While "Load" is above 0, each
        /// matrix load is cancelled and the counter drops by one, so a value of 5 cancels the next
        /// five loads (5→4→…→0) and later loads run. If the source is missing or not numeric, the
        /// exception is swallowed and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                int count = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    this.SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EvalTemplate";
        }
    }
}
