using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Contracts;

using SAPbobsCOM;

using System.Windows.Forms;

using CylaLia.Core.UI.WinForm;
using CylaLia.ProcessForce.API.UDO;
using CoreApi = CylaLia.Core.UI.Api.Forms;
using static CylaLia.ProcessForce.API.Session;
using CylaLia.Core.UI.Api;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    /// <summary>
    /// Registers this handler only for right-clicks on the MatrixConstants.UID item of forms of
    /// type DORBEFEN_UDO_LPM; clicks elsewhere never reach it.
    /// </summary>
    [CylaLia.Core.UI.TypeInitializer(FormType = "DORBEFEN_UDO_LPM", ItemUID = MatrixConstants.UID)]
    [Log]
    class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Static, so one value is shared by every open form of this type.
        /// </summary>
        private static string LicensePlateFormUid = string.Empty;

        /// <summary>
        /// Empty body, so the right-click proceeds unchanged; the Log aspect still records entry
        /// and exit.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
