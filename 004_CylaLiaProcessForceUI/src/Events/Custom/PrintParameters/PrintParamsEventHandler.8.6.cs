/*
 * Keeps a print parameter form in step with the row the user picks in its matrix MTX0. A link
 * press, a collapse press or a validated edit in the "Selected" column reads DocEntry and UDOCode
 * from the event row. It copies them onto the form and then calls RefreshData. Every handler casts
 * the inherited form with "as", so it must be a PrintParameterForm, or the null result throws
 * NullReferenceException. Matrix load and data source load are handled separately, by row
 * numbering and by delegating to the form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Messaging;
using CylaLia.Core.UI.UserEvents;
using CylaLia.Core.UI.UserEvents.Args;
using CylaLia.ProcessForce.Forms.Common;
using CylaLia.ProcessForce.Localization;
using CylaLia.ProcessForce.UI.UI.Forms.Common;
using CylaLia.Core.UI.Mapping.CustomAttributes;
using CylaLia.Core.UI.Mapping;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events.Args;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // Events from any other item are ignored, so only MTX0 rows change the form's
            // selection.
            if ("MTX0" == itemEvent.ItemUID)
            {

                var selectedRow = itemEvent.Row;
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).SelectedDocEntry = selectedRow.GetFieldValue("DocEntry").ToString();
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).DocEntry = (int)selectedRow.GetFieldValue("DocEntry");
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).UDOCode =(string) selectedRow.GetFieldValue("UDOCode");
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).RefreshData();
            }
        }

        /// <summary>
        /// Runs the same four steps as a link press, so expanding a row also selects it.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {


            if ("MTX0" == itemEvent.ItemUID)
            {

                var selectedRow = itemEvent.Row;
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).SelectedDocEntry = selectedRow.GetFieldValue("DocEntry").ToString();
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).DocEntry = (int)selectedRow.GetFieldValue("DocEntry");
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).UDOCode = (string)selectedRow.GetFieldValue("UDOCode");
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).RefreshData();
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only edits in the "Selected" column move the selection; other columns of MTX0 are
            // skipped.
            if ("MTX0" == itemEvent.ItemUID && itemEvent.ColUID=="Selected")
            {
      var selectedRow = itemEvent.Row;
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).SelectedDocEntry = selectedRow.GetFieldValue("DocEntry").ToString();
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).DocEntry = (int)selectedRow.GetFieldValue("DocEntry");
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).UDOCode = (string)selectedRow.GetFieldValue("UDOCode");
                (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).RefreshData();
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The check uses UniqueId rather than ItemUID, and it must match "Matrix0" for
            // numbering to apply.
            if("Matrix0"==itemEvent.UniqueId)
                form.CommonSetting.SetRowNumerators("Number");
        }

      public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            (form as CylaLia.ProcessForce.Forms.Common.PrintParameter.PrintParameterForm).OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
