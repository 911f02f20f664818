/*
 * Keeps the Resources Accounting form usable after menus "1281" and "1282". The before-click
 * handler stores the current form in mForm and the after-click handler reads it back, so the
 * before event must run first. After either menu the cursor moves to the racCodBox field. After
 * "1281" only, the rscAcct grid is refilled with one title row per account slot.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "racCodBox");
            }

            if (menuEvent.MenuUID == "1281")
            {
                ResourceAccountingTitles resourceAccountingTitles = new ResourceAccountingTitles();

                SAPbouiCOM.Form frm = mForm;
                frm.Freeze(true);

                try
                {
                    SAPbouiCOM.Grid grid = frm.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;

                    // A blank document is created only so reflection can read the property list of
                    // its Accounts object; nothing is loaded into it.
                    IResourcesAccounting resourcesAccounting = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;

                    var props = resourcesAccounting.Accounts.GetType().GetProperties();
                    var count = GetAccountsCount(props);

                    SAPbouiCOM.DataTable dt = grid.DataTable;
                    // Clearing first and then adding count rows in one call leaves exactly count
                    // rows, and row i gets GetTitle(i), so titles are requested for indexes 0 to
                    // count-1.
                    dt.Rows.Clear();
                    dt.Rows.Add(count);
                    for (int i = 0; i < count; i++)
                        dt.SetValue("title", i, resourceAccountingTitles.GetTitle(i));
                }
                finally
                {
                    // The finally block unfreezes the form even when reading the grid or building
                    // the document throws.
                    frm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Counts account slots as the properties whose names start with U_, leaving out U_Title
        /// and U_LineNum. For U_Title, U_LineNum, U_Acct1, U_Acct2 and Code the result is 2; with
        /// no such properties the grid ends up empty.
        /// </summary>
        private int GetAccountsCount(System.Reflection.PropertyInfo[] accountsProps)
        {
            var count = 0;
            foreach (var prop in accountsProps)
            {
                var name = prop.Name;
                if (name.StartsWith("U_") && !name.Equals("U_Title") && !name.Equals("U_LineNum"))
                    count += 1;
            }

            return count;
        }
    }
}
