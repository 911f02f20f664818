/*
 * Drives the expiry-date validation form, which tests a template formula against sample inputs
 * before it is kept. ChooseFromList picks fill the ItemCode, MOR and POR user data sources.
 * Validate reads those plus Formula and Class, requires the document numbers that the %MORDN% and
 * %PORDN% tokens need, and evaluates the formula with ExpiryDateGenerator up to three times, with
 * fewer documents each time. ValClose writes the formula back to the template form whose UID is
 * stored in the parent source, and only when Validate returns true.
 */
using System;
using System.Linq;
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

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate.ExpiryDateValidation
{
    [EnableEvent("DORBEFEN_ExpDtValid")]
    internal class ExpiryDateValidationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When SelectedObjects is null, the handler returns without writing anything.
            // Otherwise the first selected row (index 0) is copied into the user data source that
            // matches the ChooseFromList ID, and the PickRcpt list fills the source named POR.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            if (itemEvent.CFL_Event.ChooseFromListUID == "ItemCode")
            {
                var  itmCode = itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item("ItemCode");
                itmCode.ValueEx = itemEvent.CFL_Event.SelectedObjects.GetValue("ItemCode",0);
            }
            if (itemEvent.CFL_Event.ChooseFromListUID == "MOR")
            {
                var moDoc = itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item("MOR");
                moDoc.ValueEx = itemEvent.CFL_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
            }
            if (itemEvent.CFL_Event.ChooseFromListUID == "PickRcpt")
            {
                var moDoc = itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item("POR");
                moDoc.ValueEx = itemEvent.CFL_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validate only shows results. ValClose also copies the trimmed Formula back, so a
            // formula that fails the document-number checks or gives an empty base result is never
            // written to the template.
            if (itemEvent.ItemUID == "Validate")
            {
                Validate(itemEvent.CurrentDisposableForm);
            }
            if (itemEvent.ItemUID == "ValClose")
            {
                if (Validate(itemEvent.CurrentDisposableForm))
                {
                    // The parent form is found by the UID that the template form's ValBtn handler
                    // stored. The wrapper is disposed right after the single write, and then the
                    // validation form closes.
                    string formUID = itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item("parent").ValueEx.Trim();
                    var form = new DisposableForm(ConnectionHolder.Application.Forms.Item(formUID));
                    form.DataSources.DBDataSources.Item("@DORBEFEN_OEET").SetValue("U_Template", 0, itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item("Formula").ValueEx.Trim());
                    form.Dispose();
                    itemEvent.CurrentForm.Close();
                }
            }
            // Cancel closes the form without touching the parent's template.
            if (itemEvent.ItemUID == "Cancel")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        /// <summary>
        /// Returns false only when a required document number is missing or the base evaluation
        /// gives an empty result. An evaluation that throws has its message shown in an error
        /// source, but the method still returns true.
        /// </summary>
        private bool Validate(DisposableForm frm)
        {
            string formula = frm.DataSources.UserDataSources.Item("Formula").ValueEx.Trim();
            string morDoc = frm.DataSources.UserDataSources.Item("MOR").ValueEx.Trim();
            string porDoc = frm.DataSources.UserDataSources.Item("POR").ValueEx.Trim();
            string itmCode = frm.DataSources.UserDataSources.Item("ItemCode").ValueEx.Trim();
            string itmClass = frm.DataSources.UserDataSources.Item("Class").ValueEx;

            // The tokens decide which inputs are needed. Example: for "%ItemCode%%MORDN%" with MOR
            // empty, the method stops with a status-bar message. With MOR filled, checkMOR is true
            // and checkPOR is false, so only the MOR-only run and the no-document run below
            // happen, and PorRslt stays empty.
            var checkMOR = formula.Contains("%MORDN%");
            var checkPOR = formula.Contains("%PORDN%");
            if (checkMOR && string.IsNullOrEmpty(morDoc))
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ExDtValMorDocNum"), BoMessageTime.bmt_Medium, true);
                return false;
            }
            if (checkPOR && string.IsNullOrEmpty(porDoc))
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ExDtValPickDocNum"), BoMessageTime.bmt_Medium, true);
                return false;
            }

            // All six result and error sources are emptied first, so a result from an earlier run
            // does not sit beside new ones when a run below is skipped or fails.
            ClearResultsAndErrors(frm);
            // Full run with both document numbers; a failure here goes to SAPErr.
            if (checkPOR)
            {
                try
                {
                    DateTime val = CylaLia.ProcessForce.API.Generators.ExpiryDateGenerator.GenerateFromTemplate("", formula, itmCode, itmClass, morDoc, porDoc);
                    string result = val.ToString("yyyyMMdd");
                    frm.DataSources.UserDataSources.Item("PorRslt").ValueEx = result;
                }
                catch (Exception e)
                {
                    frm.DataSources.UserDataSources.Item("SAPErr").ValueEx = e.Message;
                }
            }
            // Runs with the MOR number and an empty pick receipt number whenever either token is
            // present; a failure here goes to PorErr.
            if (checkPOR | checkMOR)
            {
                try
                {
                    DateTime val = CylaLia.ProcessForce.API.Generators.ExpiryDateGenerator.GenerateFromTemplate("", formula, itmCode, itmClass, morDoc, "");
                    string result = val.ToString("yyyyMMdd");
                    frm.DataSources.UserDataSources.Item("MorRslt").ValueEx = result;
                }
                catch (Exception e)
                {
                    frm.DataSources.UserDataSources.Item("PorErr").ValueEx = e.Message;
                }
            }

            // Always runs with no document numbers and gives the base result in SAPRslt; a failure
            // goes to MORErr. Every result is written as eight digits in yyyyMMdd form.
            try
            {
                DateTime val = CylaLia.ProcessForce.API.Generators.ExpiryDateGenerator.GenerateFromTemplate("", formula, itmCode, itmClass, "", "");
                string result = val.ToString("yyyyMMdd");
                frm.DataSources.UserDataSources.Item("SAPRslt").ValueEx = result;
                if (string.IsNullOrEmpty(result))
                {
                    frm.DataSources.UserDataSources.Item("MORErr").ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ExpValidationResumtEmptyError");
                    return false;
                }
            }
            catch (Exception e)
            {
                frm.DataSources.UserDataSources.Item("MORErr").ValueEx = e.Message;
            }

            return true;
        }

        private void ClearResultsAndErrors(DisposableForm frm)
        {
            frm.DataSources.UserDataSources.Item("PorErr").ValueEx = "";
            frm.DataSources.UserDataSources.Item("MorRslt").ValueEx = "";
            frm.DataSources.UserDataSources.Item("SAPErr").ValueEx = "";
            frm.DataSources.UserDataSources.Item("PorRslt").ValueEx = "";
            frm.DataSources.UserDataSources.Item("MORErr").ValueEx = "";
            frm.DataSources.UserDataSources.Item("SAPRslt").ValueEx = "";
        }

        /// <summary>
        /// Restricts handling to forms of type DORBEFEN_ExpDtValid.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ExpDtValid");
        }
    }
}
