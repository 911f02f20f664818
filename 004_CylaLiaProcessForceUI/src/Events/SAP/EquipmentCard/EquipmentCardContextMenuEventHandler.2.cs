/*
 * Before menu 1281 or 1282 runs on form type 60150, blanks the current form's MICode, MIName and
 * AppType user data sources. Any exception from the clearing is swallowed. The form's COM
 * reference is released in every case.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    [EnableEvent("60150")]
    internal class EquipmentCardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The clearing runs in the before-phase, so the fields are already empty when the menu
        /// action itself runs. The catch keeps any lookup or assignment error from being thrown
        /// back to the event dispatcher.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var currentForm = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
                {
                    ClearUserDataSources(currentForm);
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Each data source is fetched by its name from the form's user data sources and set to an
        /// empty string through ValueEx.
        /// </summary>
        private void ClearUserDataSources(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;

            var uds_MICode = userDataSources.Item("MICode");
            var uds_MIName = userDataSources.Item("MIName");
            var uds_AppType = userDataSources.Item("AppType");

            try
            {
                uds_MICode.ValueEx = "";
                uds_MIName.ValueEx = "";
                uds_AppType.ValueEx = "";
            }
            finally
            {
                // Releases the objects in the reverse order they were obtained, so each single
                // data source goes before the collection and the form property it came from.
                Memory.ReleaseComObject(uds_AppType);
                Memory.ReleaseComObject(uds_MIName);
                Memory.ReleaseComObject(uds_MICode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
