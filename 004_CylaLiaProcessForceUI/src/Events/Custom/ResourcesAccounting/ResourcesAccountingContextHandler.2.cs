/*
 * Handles clicks on menus 1281 and 1282 for the registered form. The before-click handler stores
 * the current form in mForm, and the after-click handler reads it back, so the before handler has
 * to run first. After either menu, focus moves to the racCodBox field. After menu 1281, the
 * rscAcct grid is rebuilt with one titled row for each account field of a resources-accounting
 * document.
 */
using System;
using System.Reflection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            { 
                // Only these two menus record the form; clicks on other menus leave mForm
                // unchanged.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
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
                    FormTools.SetFocusOnEditTextItem(mForm, "racCodBox");
                }

                if (menuEvent.MenuUID == "1281")
                {
                    var titles = new ResourceAccountingTitles();
                    // Freezing stops the form from redrawing while the grid's rows are cleared and
                    // refilled.
                    var form = mForm;
                    form.Freeze(true);
                    try
                    {
                        var grid = form.Items.Item("rscAcct").Specific as Grid;
                        // The document is created only so its Accounts object can be inspected
                        // through reflection.
                        var resAcc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                        var accountsProps = resAcc.Accounts.GetType().GetProperties();
                        int accCount = GetAccountsCount(accountsProps);
                        var dt = grid.DataTable;
                        dt.Rows.Clear();
                        // The rows are cleared first and then exactly accCount empty rows are
                        // added, so the row indexes run from 0 to accCount-1.
                        dt.Rows.Add(accCount);
                        for (int i = 0; i < accCount; i++)
                        {
                            // Each row index is also used as the title index, so row i gets
                            // titles.GetTitle(i).
                            dt.SetValue("title", i, titles.GetTitle(i));
                        }
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from staying frozen if filling the
                        // grid throws.
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Counts the properties whose names start with "U_", except U_Title and U_LineNum. For
        /// example, U_Title, U_LineNum, U_A, U_B and Code give 2. A result of 0 leaves the grid
        /// with no rows.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int accCount = 0;
            foreach (var prop in accountsProps)
            {
                if(prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") 
                    && !prop.Name.Equals("U_LineNum"))
                {
                    accCount++;
                }
            }
            return accCount;
        }
    }
}
