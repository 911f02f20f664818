/*
 * Subclasses ApplicationItemEvent and overrides five after-event hooks with empty bodies, so
 * validate, matrix load, data source load, matrix link and matrix collapse events do nothing here.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Internals;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any base-class handling of these five hooks does
        /// not run.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
