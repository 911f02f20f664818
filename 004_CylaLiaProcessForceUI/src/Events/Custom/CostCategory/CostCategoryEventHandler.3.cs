/*
 * Handles events for forms of type CT_PC_OCCT. Loading puts the form into add mode, and a status
 * change clicks item "4" whenever it is visible and enabled. HandleEvent decides which forms these
 * handlers act on.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent(CostCategoryEventHandler.FormUID)]
    internal class CostCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set only in OnFormLoadBefore; OnFormStatusChanged uses its own local form instead.
        /// </summary>
        private SAPbouiCOM.Form oForm;

        internal const string FormUID = "CT_PC_OCCT";
        private const string FormAddButtonUID = "4";

        /// <summary>
        /// The FormUID parameter hides the class constant inside this method.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = menuEvent.CurrentForm;

                // The click happens only when the form is visible and item "4" is enabled, so
                // hidden forms are left alone.
                if (oForm.Visible && oForm.Items.Item(FormAddButtonUID).Enabled)
                {
                    oForm.Items.Item(FormAddButtonUID).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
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
                // This is an ordinal, case-sensitive match of FormTypeEx against the constant, not
                // of the form's own UID.
                return itemEvent.FormTypeEx.Equals(FormUID);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
