/*
 * Subscribes to data events for form type 65051. Its only logic reports whether an event comes
 * from that form type. It reads no form data and changes nothing.
 */
using CylaLia.Core.Attributes.AddonBase;
using CylaLia.Core.Controls;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.Windows;
using SAPbouiCOM;
using CylaLia.Core.Windows.SAP;
using CylaLia.ProcessForce.UI.Events.SAP;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.SAP.BusinessPartner;
using CylaLia.ProcessForce.Resources.Localizations._65051;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.Addon;
using CylaLia.ProcessForce.Infrastructure.Forms;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Logging;
using CylaLia.Core.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match: any other FormTypeEx value, including one with extra
            // spaces, yields false.
            return businessObjectInfo.FormTypeEx == "65051";
        }
    }
}
