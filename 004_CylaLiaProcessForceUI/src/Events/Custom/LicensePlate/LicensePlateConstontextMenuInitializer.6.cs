/*
 * Adds license plate and production order popup entries to the right-click menu, but only on the
 * production form; the after-click handler does nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.SystemKeys;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using IForm = CylaLia.Core.UI.Forms.IForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    [Log]
    internal partial class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        static LicensePlateConstontextMenuInitializer()
        {
            // The static form UID starts empty, not null.
            LicensePlateFormUid = string.Empty;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Any form type count other than two ends handling here with the menu unchanged.
            if (eventInfo.FormTypeCount != 2) return;
            // A non-numeric FormTypeEx cannot be the production form type, so it returns here too.
            int formTypeNumber;
            if (!int.TryParse(eventInfo.FormTypeEx, out formTypeNumber) || formTypeNumber != CustomForms.PPL.TradingActivity.Production) return;

            Dictionary<string, IMenuItem> toAdd;

            // Order matters: the items collected here in toAdd feed the production order popup
            // built next.
            InitializeLicensePlatePopupMenu(ref eventInfo, out toAdd);

            InitializeProductionOrderPopupMenu(ref eventInfo, toAdd);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
