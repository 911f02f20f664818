/*
 * Handles events of the operation form: the static fill methods write display names into the
 * form's PerRes data table by passing each row's code through a lookup method, and the
 * resize-after handler lets a restore helper adjust the form before its items are resized.
 */
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Helpers;
using CylaLia.ProcessForce.Models.Operation;
using SAPbouiCOM.Framework.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.DI;
using SAPbobsCOM;
using CylaLia.Core.UI.Events;
using IForm = CylaLia.Core.UI.Events.IForm;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Resizer;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Handler runs for forms of type DORBEFEN_Operation; the string must match the form type
    /// registered in the application.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler :  CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // Each U_PrpCode value goes through GetResourcePropertyName, and the returned name is
            // written to the PrpName column.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            // Hands the lookup to the technology helper with an empty first argument and returns
            // its result unchanged.
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {

            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // When the helper flags resize events as disabled, the handler returns before any
            // layout work.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // Items are resized only on a visible form, but the restore helper also sees resizes
            // of hidden forms.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
