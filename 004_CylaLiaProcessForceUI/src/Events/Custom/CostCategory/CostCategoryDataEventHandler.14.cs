/*
 * Reacts to a record being added on forms of type CT_PC_OCCT: after a successful add, it
 * programmatically clicks the form's item "4". HandleEvent limits dispatch to that one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent(formType: "CT_PC_OCCT")]
    class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // All three checks must hold, so a failed add or a cleared bubble flag leaves the
                // form untouched.
                if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && base.GetBubbleEvent())
                {
                    businessObjectInfo.CurrentForm.Items.Item("4").Click();
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
