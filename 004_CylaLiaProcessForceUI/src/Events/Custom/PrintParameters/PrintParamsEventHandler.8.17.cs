/*
 * Routes five after-events of a print-parameters form to a matrix engine. Each handler looks up
 * the form by its UID and builds a fresh PrintParametersMatrixEngine over it with the
 * PrintParameters builder. It then calls the engine method that matches the event, passing the
 * engine itself as the first argument. No state is kept between events, since every call works on
 * a new engine.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Models.PrintParameters;
    using CylaLia.ProcessForce.UI.MatrixEngines.Models.PrintParameters;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched anew by UID for each event, and the engine is bound to that form
            // object.
            var form = Core.Application.SBO_Application.Forms.Item(FormUID);

            var engine = new PrintParametersMatrixEngine(form, PrintParameters.Builder);

            // itemEvent is passed by ref, so any change the engine makes to it reaches the caller.
            engine.MatrixEnginesSetEvent_MatrixLinkPressed(engine, FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = Core.Application.SBO_Application.Forms.Item(FormUID);

            var engine = new PrintParametersMatrixEngine(form, PrintParameters.Builder);

            engine.MatrixEnginesSetEvent_MatrixCollapsePressed(engine, FormUID, ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = Core.Application.SBO_Application.Forms.Item(FormUID);

            var engine = new PrintParametersMatrixEngine(form, PrintParameters.Builder);

            engine.MatrixEnginesSetEvent_ValidateAfter(engine, FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = Core.Application.SBO_Application.Forms.Item(FormUID);

            var engine = new PrintParametersMatrixEngine(form, PrintParameters.Builder);

            engine.MatrixEnginesSetEvent_MatrixLoadAfter(engine, FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = Core.Application.SBO_Application.Forms.Item(FormUID);

            var engine = new PrintParametersMatrixEngine(form, PrintParameters.Builder);

            // Same pattern as the handlers above; only the engine method called differs.
            engine.MatrixEnginesSetEvent_DataSourceLoadAfter(engine, FormUID, ref itemEvent);
        }
    }
}
