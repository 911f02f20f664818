/*
 * Handles item events for the print parameters form. The focus, combo selection, click and
 * double-click overrides each pass the event straight to the base ApplicationItemEvent
 * implementation and add nothing of their own.
 */
using System;
using CylaLia.Core.Base;

using CylaLia.Core.Common;
using CylaLia.Core.Documents;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

using SapBusinessOne;
using SAPbouiCOM;

using CylaLia.Core.UI.PropertyBrowserSupport;
using CylaLia.ProcessForce.Resources.PnL.Form;
using CylaLia.Core.Events;
using CylaLia.Core.CodeTrackingForms.Controls;
using CylaLia.Core.ActionsManagment;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.ExtendedFormsSupport;
using CylaLia.Core.UI.WinForm;
using CylaLia.ProcessForce.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The attribute tags this handler with the PrintParameters application id.
    /// </summary>
    [ApplicationId(Core.Common.ApplicationId.PrintParameters)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Passing itemEvent by ref lets the caller see any change the base method makes to the
        /// event.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Click handling uses the same pass-through, so the base class decides what happens here.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
        }
    }
}
