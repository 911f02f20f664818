/*
 * Fills derived name columns of a form's "PerRes" data table through lookup delegates, and handles
 * the after-resize event, where a helper flag can skip all handling and the resizer runs only on a
 * visible form.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.XtraForms;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    [Log]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // Passes GetResourcePropertyName as the lookup, with "U_PrpCode" as the source column
            // and "PrpName" as the target column.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"),
                                                                       "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName(String.Empty, propertiesCode);
        }

        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // Same pattern as the property names, using the "U_WordCode" and "U_WordName" columns.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"),
                                                                       "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName(String.Empty, wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When this flag is set, the helper call and the resize are both skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            var form = itemEvent.CurrentForm;
             
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // A hidden form still reaches the helper but is not resized.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }
    }
}
