/*
 * Handles item events for forms of type "DORBEFEN_EvalTemplate". Four buttons append placeholder
 * tokens to the U_Template field of the @DORBEFEN_OEET data source. A fifth button opens the
 * "DORBEFEN_ExpValidation" form, seeded with the current template and the calling form's UID.
 * OnMatrixLoadBefore treats a "Load" user data source as a countdown that cancels matrix loads
 * while it is positive.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using static CylaLia.Core.UI.Forms.FormDispatcher;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads row 0's U_Template, trims it, appends the token and writes it back, so any
        /// trailing spaces are lost before the token. For example, "Lot-" plus "%Class%" gives
        /// "Lot-%Class%". Switching from OK mode to Update mode makes the form count as changed.
        /// </summary>
        private void AppendString(Form frm,string word)
        {
            DBDataSource dBDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OEET");

            var currentValue = dBDataSource.GetValue("U_Template",0).Trim();

            var toBeSetValue = currentValue + word;

            dBDataSource.SetValue("U_Template",0,toBeSetValue);

            if(frm.Mode == BoFormMode.fm_OK_MODE)
            {
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // ItemUID holds one value and the button IDs differ, so at most one branch runs
                // per event.
                if (itemEvent.ItemUID == "ClassBtn")
            {
                    AppendString(itemEvent.CurrentForm, "%Class%");
                }

                if(itemEvent.ItemUID == "ItmBtn")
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
                    var form = Dispatch("DORBEFEN_ExpValidation").LoadForm(null);

                    var formFormulaUserDataSource = form.DataSources.UserDataSources;

                    // Here the template is read untrimmed, unlike in AppendString. The "parent"
                    // value stores this form's UID on the new form.
                    var formula = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OEET").GetValue("U_Template",0);

                    formFormulaUserDataSource.Item("Formula").ValueEx = formula;

                    formFormulaUserDataSource.Item("parent").ValueEx = itemEvent.FormUID;
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // With a value of 2, the next two loads are cancelled and the counter drops to
                    // 0. A missing or non-numeric value throws inside this block, the inner catch
                    // swallows it, and the load goes ahead.
                    var value = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if(value > 0)
                    {
                        this.SetBubbleEvent(false);

                        form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                    }
                }
                catch
                {

                }

            }

            catch
            {

            throw;

            }
}

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are ignored.
            return itemEvent.FormTypeEx == "DORBEFEN_EvalTemplate";
        }

    }
}
