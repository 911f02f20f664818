/*
 * Declares an item-event handler class that overrides five after-event callbacks of
 * ApplicationItemEvent, all with empty bodies, so these events do no work here and none of the
 * overrides calls the base implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MatrixTemplates;
using CylaLia.Core.UI.MatrixTemplates.Columns;
using CylaLia.Core.UI.GridForm;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Document;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.MatrixTemplates.DataSources.DataColumns;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.Core.DI;
    using CylaLia.Core.UI.MatrixTemplates.DataSources;
    using Core;

    /// <summary>
    /// The PostSharp Log aspect is applied to the class, so even these empty handlers get whatever
    /// logging the aspect adds.
    /// </summary>
    [Log(AttributePriority = 4)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty and base is not called, so any base behaviour for this event is
        /// skipped.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// The body is empty, like the other four overrides.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
