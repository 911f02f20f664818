/*
 * Overrides five after-event callbacks of ApplicationItemEvent. Four of them only write an
 * entering and an exiting trace line and do nothing else. The data-source-load callback runs the
 * base handling first, then writes its trace lines.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Matrix;
using CylaLia.Core.UI.Matrix.Columns;
using CylaLia.Core.UDTObjects;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRegistration;
using SAPbouiCOM;
using CylaLia.ProcessForce.BusinessLogic.UDT;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Events.Custom.GenericFormBuilder;
using CylaLia.ProcessForce.BusinessLogic.Database;
using CylaLia.ProcessForce.Constants.General;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Helpers;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Any callback not overridden here keeps the base behaviour.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Base is not called, so any base handling of a link press is skipped. The same holds for
        /// the next three overrides.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // nameof keeps the traced name in step if the method is renamed.
            Logger.Instance.Trace($"Entering {nameof(OnMatrixLinkPressedAfter)} function.", this);
            Logger.Instance.Trace($"Exiting {nameof(OnMatrixLinkPressedAfter)} function.", this);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Logger.Instance.Trace($"Entering {nameof(OnMatrixCollapsePressedAfter)} function.", this);
            Logger.Instance.Trace($"Exiting {nameof(OnMatrixCollapsePressedAfter)} function.", this);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Logger.Instance.Trace($"Entering {nameof(OnValidateAfter)} function.", this);
            Logger.Instance.Trace($"Exiting {nameof(OnValidateAfter)} function.", this);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Logger.Instance.Trace($"Entering {nameof(OnMatrixLoadAfter)} function.", this);
            Logger.Instance.Trace($"Exiting {nameof(OnMatrixLoadAfter)} function.", this);
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The entering trace is written only after base returns. If base throws, neither trace
            // line is written.
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
            Logger.Instance.Trace($"Entering {nameof(OnDataSourceLoadAfter)} function.", this);
            Logger.Instance.Trace($"Exiting {nameof(OnDataSourceLoadAfter)} function.", this);
        }
    }
}
