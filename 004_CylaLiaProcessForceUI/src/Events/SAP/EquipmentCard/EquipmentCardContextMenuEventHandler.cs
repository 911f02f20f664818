/*
 * Before a menu click is handled, this handler empties three user data sources on the current form
 * (MICode, MIName, AppType) when the menu UID is 1281 or 1282. OnMenuClickBefore takes the form
 * from the event and passes it to ClearUserDataSources. It swallows any exception, and it releases
 * the form's COM object in every case. OnMenuClickAfter does nothing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Events;
using System.Windows.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.SAP;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    [EnableEvent("60150")]
    class EquipmentCardContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                // Only these two menu UIDs clear the fields; any other menu leaves the form
                // unchanged.
                if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
                {
                    ClearUserDataSources(form);
                }
            }
            catch
            {
            }
            finally
            {
                // This runs whether clearing succeeded or threw.
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        private void ClearUserDataSources(SAPbouiCOM.Form form)
        {
            // Each intermediate COM object is kept in its own variable so that it can be released
            // explicitly later.
            var dataSources = form.DataSources;
            var userdataSources = dataSources.UserDataSources;
            var codeUds = userdataSources.Item("MICode");
            var nameUds = userdataSources.Item("MIName");
            var typeUds = userdataSources.Item("AppType");
            try
            {
                codeUds.ValueEx = "";
                nameUds.ValueEx = "";
                typeUds.ValueEx = "";
            }
            finally
            {
                // Releases happen in reverse order of acquisition, and they still run if setting a
                // value fails.
                Memory.ReleaseComObject(typeUds);
                Memory.ReleaseComObject(nameUds);
                Memory.ReleaseComObject(codeUds);
                Memory.ReleaseComObject(userdataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
