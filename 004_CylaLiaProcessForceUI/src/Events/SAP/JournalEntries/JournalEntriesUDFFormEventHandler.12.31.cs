/*
 * Handles SAP Business One item events for form type "-392". Incoming events are filtered by form
 * type, and validation events go straight to the base handler. The only added behaviour is a
 * helper that switches one item on that form on or off by its UID.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.Core.Interfaces.BusinessObjects.MasterData;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.Validators;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Lookups;
using CylaLia.ProcessForce.Queries.Database;
using SAPbouiCOM;
using System;
using ProcessForceItemStatusEx = CylaLia.ProcessForce.Core.Enumerators.ProcessForceItemStatusEx;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Services.System;
using CylaLia.Core.UI.Tools;
using static CylaLia.ProcessForce.Core.Enumerators;
using CylaLia.ProcessForce.UDF;
using CylaLia.ProcessForce.Core.Constants;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.Core.Finance;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Core.Attributes;
using CylaLia.ProcessForce.Core.DI;
using CylaLia.ProcessForce.Core.Extensions;
using CylaLia.ProcessForce.Core.Interfaces.BusinessLogic.JournalEntries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The value here and the string compared in HandleEvent must stay identical, so that the form
    /// type registered for events is the one this handler accepts.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Adds nothing to the base behaviour and only forwards the event.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }
        /// <summary>
        /// Also forwards unchanged, so any before-validation checks come from the base class alone.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // string.Equals is ordinal and case-sensitive, so an event from any other form type
            // returns false.
            bool isOk = itemEvent.FormTypeEx.Equals("-392");

            return isOk;
        }
        #region UDFI
        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }
        #endregion
        #region EnableDisableItem
        /// <summary>
        /// Works through the form member, which this class does not declare, so that member has to
        /// refer to the open form before this is called.
        /// </summary>
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }
        #endregion
    }
}
