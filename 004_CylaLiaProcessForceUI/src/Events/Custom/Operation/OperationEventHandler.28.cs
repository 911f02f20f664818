/*
 * Fills name columns of the form's "PerRes" data table from its code columns, and handles resizing
 * of the operation form. Each Fill method passes the table, a code column, a name column and a
 * code-to-name lookup delegate to a shared helper. The resize handler lets the restore helper act
 * first and only then lays out the controls again.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Operation")]
    public partial class OperationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public static void FillResPropname(Form frm)
        {
            try
            {
                // GetResourcePropertyName is the lookup for this pair, turning a U_PrpCode value
                // into the text meant for PrpName.
                CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName",
                    new CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.ReturnValueDelegate(GetResourcePropertyName));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            try
            {
                return API.Tools.ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void FillResWordName(Form frm)
        {
            try
            {
                // Same pattern as the property names, with GetResourceWordName mapping U_WordCode
                // to U_WordName.
                CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName",
                    new CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.ReturnValueDelegate(GetResourceWordName));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string GetResourceWordName(string wordCode)
        {
            try
            {
                return API.Tools.ItemUtils.Technology.GetWordName("", wordCode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper has this flag set, neither the helper's resize handling
                // nor the resizer runs for this event.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                Form form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // Layout is only recomputed for a visible form, so a hidden form keeps its current
                // control positions.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
