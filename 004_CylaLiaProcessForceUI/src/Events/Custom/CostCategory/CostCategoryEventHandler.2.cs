/*
 * Handles events for forms of type "CT_PC_OCCT". A form starts in add mode, and after each status
 * change item "4" is clicked when it is usable.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    using System;

    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.ProcessForce.Models;

    using SAPbouiCOM;

    using PostSharp.Patterns.Diagnostics;

    /// <inheritdoc />
    /// <summary>
    ///     Event handler for the Cost category form
    /// </summary>
    [EnableEvent("CT_PC_OCCT")]
    [Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.CostCategory.*")]
    internal class CostCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Keeps the current form in the oForm field and switches it to add mode before loading
        /// finishes.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            this.oForm = itemEvent.CurrentForm;
            this.oForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var oForm = menuEvent.CurrentForm;
            // The click is sent only when the form is visible and item "4" is enabled.
            if (oForm.Visible && oForm.Items.Item("4").Enabled)
            {
                oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }
        
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match, so any other form type returns false.
            bool retVal = itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            return retVal;
        }
    }
}
