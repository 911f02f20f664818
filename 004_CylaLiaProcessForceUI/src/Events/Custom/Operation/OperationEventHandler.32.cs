/*
 * Handles item events for the operation form and provides static helpers that fill name columns of
 * the form's PerRes data table from code columns. Each Fill method passes a source column, a
 * target column and the matching Get method to
 * DataTableDbDataSourceTools.FillDynamicValuesForDataTable, which uses that method to turn each
 * code into a name through ItemUtils.Technology.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Document.Operation;
using CylaLia.ProcessForce.API.Document.Resource;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Overhead;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_Operation, so the overrides below fire only for
    /// that form.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        [Log(LogSeverity.Exception | LogSeverity.Warning | LogSeverity.Debug)]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        [Log(LogSeverity.Exception | LogSeverity.Warning | LogSeverity.Debug)]
        public static void FillResPropname(Form frm)
        {
            // Maps U_PrpCode values to names written into PrpName; the form must already hold a
            // data table named PerRes.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);

        }

        [Log(LogSeverity.Exception | LogSeverity.Warning | LogSeverity.Debug)]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);

            
        }

        [Log(LogSeverity.Exception | LogSeverity.Warning | LogSeverity.Debug)]
        public static void FillResWordName(Form frm)
        {
            // Same pattern as FillResPropname, but maps U_WordCode to U_WordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        [Log(LogSeverity.Exception | LogSeverity.Warning | LogSeverity.Debug)]
        public static string GetResourceWordName(string wordCode)
        {
            // Looks up by word code alone with an empty first argument, as GetResourcePropertyName
            // does.
            return ItemUtils.Technology.GetWordName("",wordCode);


        }
    }
}
