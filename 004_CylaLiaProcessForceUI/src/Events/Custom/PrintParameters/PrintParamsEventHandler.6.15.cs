/*
 * Receives SAP Business One after-event callbacks for a print-parameters form by overriding hooks
 * from ApplicationItemEvent, and each hook gets the form UID and the event by reference. Most
 * overrides have empty bodies and take no action here.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Language;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.CoreForm.FormProviders;
using CylaLia.ProcessForce.UI.CoreForm.Mapping;
using CylaLia.ProcessForce.UI.CoreForm.MatrixItems;
using CylaLia.ProcessForce.UI.FormBase;
using CylaLia.ProcessForce.UI.FormProviders.MovementDocument;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The base class dispatches item events to these overrides.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log attribute with AttributeExclude = false keeps this method in logging, so
        /// even an empty handler records its calls.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Looks up the form wrapper by the UID the event supplies.
            SBOForm form = GetForm(FormUID);
            // Continues only for an open form in OK or Update mode; a form in Add or Find mode
            // returns here.
            if (!form.isFormOpen || !(form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE))
                return;
        }

        [Log(AttributeExclude = false)]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
