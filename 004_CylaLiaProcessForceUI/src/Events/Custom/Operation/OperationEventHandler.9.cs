/*
 * Reacts to item events on the operation form. HandleEvent accepts only that form type,
 * SwitchPanel maps a clicked tab to a pane level and to the matrix that form settings target, and
 * a helper finds a column's position by its unique ID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Counts columns in enumeration order until UniqueID is CycCapCol; if none matches it
        /// returns 0, the same as a match in the first column.
        /// </summary>
        private static int GetCycleCapacityColumnNumber(Matrix matrix)
        {
            var index = 0;
            foreach (Column column in matrix.Columns)
            {
                if (column.UniqueID == "CycCapCol")
                {
                    return index;
                }
                index = index + 1;
            }
            return 0;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "paramTab")
                {
                    // Freezing stops redraws while settings and pane change. The tabs map to pane
                    // levels 1, 2 and 3.
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Parameters";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "resTab")
                {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "Resources";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                // Although this is a plain if, the item IDs differ, so at most one branch runs.
                if (itemEvent.ItemUID == "resParTab")
                {
                    form.Freeze(true);
                    form.Settings.MatrixUID = "respeopGrd";
                    form.Settings.Enabled = true;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Failures appear as an error on the status bar and do not propagate.
                application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "DORBEFEN_Operation" are handled.
            return itemEvent.FormTypeEx == "DORBEFEN_Operation";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
