/*
 * Handles item events for forms whose type is "DORBEFEN_EvalTemplate", as HandleEvent checks.
 * Placeholder buttons append tokens to the U_Template value of the @DORBEFEN_OEET data source. The
 * "ValBtn" button opens the DORBEFEN_ExpValidation form and seeds it with the template and this
 * form's UID. Before a matrix loads, a positive "Load" counter on the form cancels the load and is
 * decremented.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Menu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateEventHandler : ApplicationItemEvent
    {
        private void AppendString(Form frm,string word)
        {
            var ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OEET");
            // Trailing spaces are trimmed and tokens are joined with no separator, so "%Class%"
            // then "%ItemCode%" gives "%Class%%ItemCode%".
            var curr = ds.GetValue("U_Template",0).Trim();
            ds.SetValue("U_Template",0,curr + word);
            // Moving from OK to update mode lets the edit be saved; add and find modes are left
            // unchanged.
            if (frm.Mode == BoFormMode.fm_OK_MODE)
                frm.Mode = BoFormMode.fm_UPDATE_MODE;

        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            try
            {
                if (itemEvent.ItemUID == "ClassBtn")
                    this.AppendString(itemEvent.CurrentForm, "%Class%");
                if (itemEvent.ItemUID == "ItmBtn")
                    this.AppendString(itemEvent.CurrentForm, "%ItemCode%");
                if (itemEvent.ItemUID == "MORBtn")
                    this.AppendString(itemEvent.CurrentForm, "%MORDN%");
                if (itemEvent.ItemUID == "PICBtn")
                    this.AppendString(itemEvent.CurrentForm, "%PORDN%");
                if (itemEvent.ItemUID == "ValBtn")
                {
                    var frm = FormDispatcher.Dispatch("DORBEFEN_ExpValidation");
                    var matrixForm = frm.LoadForm(null);
                    var dss = matrixForm.DataSources.UserDataSources;
                    // The template is read untrimmed here, unlike in AppendString.
                    var curr = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OEET").GetValue("U_Template",0);
                    dss.Item("Formula").ValueEx = curr;
                    dss.Item("parent").ValueEx = itemEvent.FormUID;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;

                try
                {
                    // A non-numeric or missing "Load" value throws, and the empty inner catch then
                    // lets the load go ahead.
                    var Load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    
                    // With "Load" = "2", two matrix loads are cancelled, setting it to "1" and
                    // then "0", and the third proceeds.
                    if (Load > 0)
                    {
                        this.SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                throw;
            }            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_EvalTemplate";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
