/*
 * After a click on item "1" of form type "31", the handler builds a Setup from the field list that
 * UDFInitializer returns. It gives that Setup two delegates, one for the current and one for the
 * required database version number, and runs Update only when IsUpdateRequired reports that an
 * update is needed. Metadata auto refresh on the application is switched off around Update. Any
 * exception raised on this path is caught and discarded, so the click ends silently.
 */
using System;
using System.Linq;
using CylaLia.Core.Addon;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ProcessForce;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
                try
                {
                    var setup = new Setup("", UDFInitializer.GetUDFs());


                    setup.GetCurrentDbNumber = () =>
                    {
                        // The stored version is read from U_DbVer in @DORBEFEN_CONFIG and parsed
                        // with the invariant culture, so "2.5" gives 2.5 on any locale; an empty
                        // or non-numeric value makes TryParse leave res at 0.
                        Double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"),
                            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out Double res);
                        return res;
                    };

                    setup.GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;

                    if (setup.IsUpdateRequired(true))
                    {
                        // Automatic metadata refresh is turned off while fields are updated and
                        // turned back on afterward, even if Update throws.
                        ConnectionHolder.Application.MetadataAutoRefresh = false;
                        try
                        {
                            setup.Update();
                        }
                        finally
                        {
                            ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }
                }
                catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "31");
        }
    }
}
