/*
 * Handles item events for the expiry date validation dialog: choose-from-list picks fill the item
 * code, MOR and pick receipt data sources, and the three buttons run Validate, copy the formula to
 * a parent form, or close the dialog. Validate reads the formula and inputs from user data sources
 * and checks that each document number the formula's placeholders require is filled. It then
 * clears the result and error fields and calls ExpiryDateGenerator.GenerateFromTemplate up to
 * three times, each with fewer document numbers, writing each date as yyyyMMdd. HandleEvent
 * accepts only events whose FormTypeEx equals the form type constant.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Base;
using CylaLia.Core.UI.Implementations;
using CylaLia.ProcessForce.API.Generators;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate.ExpiryDateValidation
{
    /// <summary>
    /// The attribute and HandleEvent both use the same form type constant, so changing it affects
    /// registration and filtering together.
    /// </summary>
    [EnableEvent(formUID)]
    internal class ExpiryDateValidationEventHandler : ApplicationItemEvent
    {
        private const string formUID = "DORBEFEN_ExpDtValid";
        private const string itemCodeUDS = "ItemCode";
        private const string itemCodeCol = "ItemCode";
        private const string MORUDS = "MOR";
        private const string MORDocNumCol = "DocNum";
        private const string PORUDS = "POR";
        private const string PORDocNumCol = "DocNum";
        private const string btnValidate = "Validate";
        private const string btnOk = "ValClose";
        private const string btnCancel = "Cancel";
        private const string parentUDS = "parent";
        private const string formulaUDS = "Formula";
        private const string classUDS = "Class";
        /// <summary>
        /// Result and error user data sources that ClearResultsAndErrors blanks before each
        /// generation run.
        /// </summary>
        private const string PORRslt = "PorRslt";
        private const string MORRslt = "MorRslt";
        private const string SAPRslt = "SAPRslt";
        private const string SAPErr = "SAPErr";
        private const string PorErr = "PorErr";
        private const string MORErr = "MORErr";
        /// <summary>
        /// A four-digit year followed by a two-digit month and day, always eight characters.
        /// </summary>
        private const string dateFormat = "yyyyMMdd";

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When nothing was selected, no data source is changed.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                // The list's UID decides which data source is filled, and only the first selected
                // row (index 0) is read; the "PickRcpt" list fills the POR source.
                if (itemEvent.CFL_Event.ChooseFromListUID == "ItemCode")
                {
                    itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item(itemCodeUDS).ValueEx = itemEvent.CFL_Event.SelectedObjects.GetValue(itemCodeCol, 0);
                }
                if (itemEvent.CFL_Event.ChooseFromListUID == "MOR")
                {
                    itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item(MORUDS).ValueEx = itemEvent.CFL_Event.SelectedObjects.GetValue(MORDocNumCol, 0).ToString();
                }
                if (itemEvent.CFL_Event.ChooseFromListUID == "PickRcpt")
                {
                    itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item(PORUDS).ValueEx = itemEvent.CFL_Event.SelectedObjects.GetValue(PORDocNumCol, 0).ToString();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The return value is ignored here, so the dialog stays open and shows the results
                // or the status bar message.
                if (itemEvent.ItemUID == btnValidate)
                {
                    // Validate user input.
                    Validate(itemEvent.CurrentDisposableForm);
                }
                // The && means Validate runs only for the OK button; if it returns false, the
                // parent is not updated and the dialog stays open.
                if (itemEvent.ItemUID == btnOk && Validate(itemEvent.CurrentDisposableForm))
                {
                    //get parent form
                    var parent = itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item(parentUDS).ValueEx.Trim();
                    // The parent form is found by the UID stored in the "parent" data source, so
                    // this dialog must be opened with that value set. The formula is written into
                    // row 0 of the @DORBEFEN_OEET source on the parent form, trimmed the same way
                    // Validate reads it.
                    var form = new CylaLia.Core.UI.Disposable.Form.DisposableForm(ConnectionHolder.Application.Forms.Item(parent));
                    form.DataSources.DBDataSources.Item("@DORBEFEN_OEET").SetValue("U_Template",0, itemEvent.CurrentDisposableForm.DataSources.UserDataSources.Item(formulaUDS).ValueEx.Trim());

                    // The wrapper around the parent form is disposed right after the write, before
                    // this dialog closes.
                    form.Dispose();
                    itemEvent.CurrentForm.Close();
                }
                if (itemEvent.ItemUID == btnCancel)
                {
                    itemEvent.CurrentForm.Close();
                }
            }

            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false only when a required document number is missing or the generic result
        /// string is empty; exceptions from the generator are written to error fields, and the
        /// method still returns true.
        /// </summary>
        private bool Validate(CylaLia.Core.UI.Disposable.Form.DisposableForm frm)
        {
            // Get user input
            string formula = frm.DataSources.UserDataSources.Item(formulaUDS).ValueEx.Trim();
            string morDocNum = frm.DataSources.UserDataSources.Item(MORUDS).ValueEx.Trim();
            string porDocNum = frm.DataSources.UserDataSources.Item(PORUDS).ValueEx.Trim();
            string itemCode = frm.DataSources.UserDataSources.Item(itemCodeUDS).ValueEx.Trim();
            // Unlike the other inputs, the class value is passed on without trimming.
            string @class = frm.DataSources.UserDataSources.Item(classUDS).ValueEx;


            // Example: with a formula containing only "%PORDN%", isPORNeeded is true and
            // isMORNeeded is false, so a POR number is required and all three generator calls run.
            bool isMORNeeded = formula.Contains("%MORDN%");
            bool isPORNeeded = formula.Contains("%PORDN%");
            if (isMORNeeded && string.IsNullOrEmpty(morDocNum))
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ExDtValMorDocNum"), BoMessageTime.bmt_Medium, true);
                return false;
            }
            if (isPORNeeded && string.IsNullOrEmpty(porDocNum))
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ExDtValPickDocNum"), BoMessageTime.bmt_Medium, true);
                return false;
            }
            // Clearing happens only after both checks pass, so a failed check leaves the previous
            // run's results on screen.
            ClearResultsAndErrors(frm);
            if (isPORNeeded)
            {
                try
                {
                    // This first call passes both the MOR and the POR document numbers.
                    var porRslt = ExpiryDateGenerator.GenerateFromTemplate("",formula, itemCode, @class, morDocNum, porDocNum);
                    frm.DataSources.UserDataSources.Item(PORRslt).ValueEx = porRslt.ToString(dateFormat);
                }
                catch (Exception exception)
                {
                    frm.DataSources.UserDataSources.Item(SAPErr).ValueEx = exception.Message;
                }
            }
            if (isPORNeeded || isMORNeeded)
            {
                try
                {
                    // This second call leaves out the POR number and runs when either placeholder
                    // is present.
                    var morRslt = ExpiryDateGenerator.GenerateFromTemplate("", formula, itemCode, @class, morDocNum, "");
                    frm.DataSources.UserDataSources.Item(MORRslt).ValueEx = morRslt.ToString(dateFormat);
                }
                catch (Exception exception)
                {
                    frm.DataSources.UserDataSources.Item(PorErr).ValueEx = exception.Message;
                }
            }
            // Generate from template
            try
            {
                // This third call leaves out both document numbers and runs for every formula,
                // including one with no placeholders.
                var rslt = ExpiryDateGenerator.GenerateFromTemplate("", formula, itemCode, @class, "", "");

                var sapResult = rslt.ToString(dateFormat);
                frm.DataSources.UserDataSources.Item(SAPRslt).ValueEx = sapResult;

                if (string.IsNullOrEmpty(sapResult))
                {
                    frm.DataSources.UserDataSources.Item(MORErr).ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ExpValidationResumtEmptyError");
                    return false;
                }
            }
            catch (Exception exception)
            {
                frm.DataSources.UserDataSources.Item(MORErr).ValueEx = exception.Message;
            }

            return true;
        }

        /// <summary>
        /// Sets all six result and error data sources to empty strings so that values from an
        /// earlier run are not shown again.
        /// </summary>
        private void ClearResultsAndErrors(CylaLia.Core.UI.Disposable.Form.DisposableForm frm)
        {
            frm.DataSources.UserDataSources.Item(PorErr).ValueEx = "";
            frm.DataSources.UserDataSources.Item(MORRslt).ValueEx = "";
            frm.DataSources.UserDataSources.Item(SAPErr).ValueEx = "";
            frm.DataSources.UserDataSources.Item(PORRslt).ValueEx = "";
            frm.DataSources.UserDataSources.Item(MORErr).ValueEx = "";
            frm.DataSources.UserDataSources.Item(SAPRslt).ValueEx = "";
        }

        /// <summary>
        /// The event is handled only when the form type is exactly "DORBEFEN_ExpDtValid".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == formUID;
        }
    }
}
