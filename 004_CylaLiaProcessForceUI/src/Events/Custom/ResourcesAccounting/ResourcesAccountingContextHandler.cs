/*
 * Reacts to the context menu clicks "1281" and "1282". Before the click, it keeps the current form
 * in mForm. After the click, it puts focus on the "racCodBox" edit text. For "1281" only, it also
 * rebuilds the "rscAcct" grid with one titled row per account property. The before handler has to
 * run first, because the after handler reads the form it stored.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using SAPbouiCOM;
using System.Data;
using System.Reflection;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Stored here so that OnMenuClickAfter works on the same form that was active
                    // when the menu was clicked.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {

                    FormTools.SetFocusOnEditTextItem(mForm,"racCodBox");
                }

                if (menuEvent.MenuUID == "1281")
                {
                    ResourceAccountingTitles ResAccTitles = new ResourceAccountingTitles();
                    var form = mForm;
                    // Freezing hides redraws while the rows are rebuilt; the finally block
                    // unfreezes the form even if filling fails.
                    form.Freeze(true);
                    try
                    {
                        var grid = form.Items.Item("rscAcct").Specific as Grid;
                        // The new document is used only to read, by reflection, the property list
                        // of its Accounts object's type.
                        var props = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                        var propsCount = GetAccountsCount(props);
                        SAPbouiCOM.DataTable data = grid.DataTable;
                        // The rows are cleared and then exactly propsCount rows are added, so row
                        // i gets GetTitle(i). For example, three account properties give rows 0 to
                        // 2.
                        data.Rows.Clear();
                        data.Rows.Add(propsCount);
                        for (int i=0;i<propsCount;i++)
                        {
                            data.SetValue("title", i, ResAccTitles.GetTitle(i));
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
               
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        

        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int c = 0;

            foreach (var prop in accountsProps)
            {
                // Counts properties whose names start with "U_", except U_Title and U_LineNum. For
                // example, U_A, U_B, U_Title and Code give 2. An empty array gives 0, which leaves
                // the grid with no rows.
                if (prop.Name.StartsWith("U_")&&!prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum")) c++;
            }

            return c;
        }
    }
}
