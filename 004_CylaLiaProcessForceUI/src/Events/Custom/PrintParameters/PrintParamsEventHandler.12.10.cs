/*
 * After print-parameter form data is updated or deleted, reads the default print parameters and,
 * when its code generation directory exists and a templates location is set, regenerates "Custom"
 * template files into that directory. Each handler runs the base handler first. The update, delete
 * and load handlers then refresh template UDF visibility on the form twice, once with the "_PQ"
 * argument, while picker clicks and grid sorts refresh it once.
 */
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Dialogs;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.ProcessForce.UI.Screens;
using CylaLia.ProcessForce.UI.Forms.Enums;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.TemplateGenerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);

            // When no default parameters are returned, the update handler does nothing after the
            // base call, including the visibility refresh.
            ProcessForce_PrintParams printParams = ProcessForce_PrintParams.GetDefault();
            if (printParams != null)
            {
                // Both conditions must hold for files to be written. If either fails, no files are
                // generated, but the visibility refresh below still runs.
                if (System.IO.Directory.Exists(printParams.CodeGenerationDirectory.Value)
                    && !string.IsNullOrEmpty(printParams.CodeGenerationTemplatesLocation.Value))
                    TemplatesParser.ParseTemplateToFiles(new Dictionary<string, string>() { { "templateLocation", printParams.CodeGenerationTemplatesLocation.Value } }, "Custom", printParams.CodeGenerationDirectory.Value);
                CommandMessageHandler.SetTemplateUDFVisibility(FormUID);
                // Repeats the refresh with the "_PQ" argument, as the delete and load handlers
                // also do.
                CommandMessageHandler.SetTemplateUDFVisibility(FormUID, "_PQ");
            }
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
            ProcessForce_PrintParams printParams = ProcessForce_PrintParams.GetDefault();
            if (printParams != null)
            {
                if (System.IO.Directory.Exists(printParams.CodeGenerationDirectory.Value)
                    && !string.IsNullOrEmpty(printParams.CodeGenerationTemplatesLocation.Value))
                    TemplatesParser.ParseTemplateToFiles(new Dictionary<string, string>() { { "templateLocation", printParams.CodeGenerationTemplatesLocation.Value } }, "Custom", printParams.CodeGenerationDirectory.Value);
            }
            // Unlike the update handler, these two calls run even when no default parameters
            // exist.
            CommandMessageHandler.SetTemplateUDFVisibility(FormUID);
            CommandMessageHandler.SetTemplateUDFVisibility(FormUID, "_PQ");
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
            CommandMessageHandler.SetTemplateUDFVisibility(FormUID);
            CommandMessageHandler.SetTemplateUDFVisibility(FormUID, "_PQ");
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
            // Only the call without "_PQ" runs here, as in the grid sort handler.
            CommandMessageHandler.SetTemplateUDFVisibility(FormUID);
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
            CommandMessageHandler.SetTemplateUDFVisibility(FormUID);
        }
    }
}
