/*
 * Before a right-click menu opens, passes the event to CustomLicensePlateSupport.SetRightClickMenu
 * along with "42" and the production order form constant; the after-event handler does nothing.
 */
using CylaLia.Core.Authorizations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.Database.NotDbObjects;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    [ExtremeDebug]
    class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        static string LicensePlateFormUid = string.Empty;

        /// <summary>
        /// Only eventInfo is passed on; BubbleEvent and formTypeEx are not used.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        => CustomLicensePlateSupport.SetRightClickMenu("42", CutomLicensePlateConstants.Forms.ProductionOrder, eventInfo);

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
