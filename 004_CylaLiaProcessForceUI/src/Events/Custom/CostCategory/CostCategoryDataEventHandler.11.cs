/*
 * Reacts to data events from forms of type "CT_PC_OCCT": HandleEvent admits only that form type,
 * and after a record is added, OnFormDataAddAfter simulates a regular click on the form's item
 * "4".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableExtremeDebug( LogLevel = LogLevel.Debug )]
    [EnableEvent( "CT_PC_OCCT" )]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter( ref PBusinessObjectInfo businessObjectInfo )
        {
            try
            {
                // The click fires only when the add succeeded and GetBubbleEvent returns true, so
                // a failed add leaves the form untouched.
                if ( businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent() )
                {
                    businessObjectInfo.CurrentForm.Items.Item( "4" ).Click( BoCellClickType.ct_Regular );
                }
            }
            catch ( System.Exception )
            {
                throw;
            }
        }

        public override bool HandleEvent( ref PBusinessObjectInfo businessObjectInfo )
        {
            try
            {
                // The comparison is ordinal and case-sensitive, so "ct_pc_occt" would not match.
                bool result = businessObjectInfo.FormTypeEx.Equals( "CT_PC_OCCT" );
                return result;
            }
            catch ( System.Exception )
            {
                throw;
            }
        }
    }
}
