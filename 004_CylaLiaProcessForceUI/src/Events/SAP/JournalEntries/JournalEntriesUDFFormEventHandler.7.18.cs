/*
 * Overrides the key-down, form-load and menu-highlight handlers of ApplicationItemEvent for the
 * form type given in the EnableEvent attribute. Each override only passes its FormUID and the same
 * itemEvent reference on to the matching base method, so the class behaves like its base class.
 * Any custom logic for these events would go before or after those base calls.
 */
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Bundles;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.UDF_Bundle;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events.Classifiers;
using CylaLia.Core.Attributes;
using CylaLia.Core.ReferenceDataAttributes;
using CylaLia.Core.UI.Attributes.Extenders;
using static CylaLia.Core.ReferenceDataAttributes.ReferenceDataLibrary;
using CylaLia.ProcessForce.API.Application.Extensions.SAP;
using SAPPresentation = CylaLia.ProcessForce.Application.Extensions.SAP.Presentation;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]//journal entry
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormKeyDownBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base handler makes to it also reaches
            // the caller of this override.
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// As with the other overrides, removing the base call would drop whatever the base class
        /// does for this event.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);

        }

        public override void OnFormMenuHighLightAfter(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }
    }
}
