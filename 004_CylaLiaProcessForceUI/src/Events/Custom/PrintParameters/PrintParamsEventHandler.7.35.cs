/*
 * Responds to item events on the print parameters form, but only double-clicks do anything. A
 * double-click on the label column of the label menu grid sets up the change log form through its
 * shared Instance, in a fixed sequence of initialization calls; the other overrides have empty
 * bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintParameters;
using CylaLia.ProcessForce.Utils.Diagnostics;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [PFWGeneralException]
    [LogException]
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// These empty overrides leave focus, combo-select and click events on this form without
        /// any action here.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Both the item and the column must match, so double-clicks elsewhere in the grid are
            // ignored.
            if(itemEvent.ItemUID == PrintParamsForm.LabelMenu && itemEvent.ColUID == PrintParamsForm.LableMenuGrid.LabelCol)
            {
                // Initialize runs before the toolbar, column, text and button setup calls on the
                // same instance.
                PrintParamsChangeLogForm.Instance.Initialize();
                PrintParamsChangeLogForm.Instance.Initialize_Toolbars();
                PrintParamsChangeLogForm.Instance.InititalizeColumns();
                PrintParamsChangeLogForm.Instance.InitializeStaticTexts();
                PrintParamsChangeLogForm.Instance.InitializeExtendedTexts();
                PrintParamsChangeLogForm.Instance.InitializeButtons();
            }
        }
    }
}
