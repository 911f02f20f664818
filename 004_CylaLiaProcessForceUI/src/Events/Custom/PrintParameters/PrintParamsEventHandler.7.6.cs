/*
 * Reacts to item events raised on a form, with each override looking up the form or item for the
 * event through GetForm or GetItem. Only the got-focus handler changes state: it sets
 * TableNameAliasAsNameFromUD to false on the combo box config of item UD_StsAdj. Each handler
 * wraps its work in a try block whose catch discards any exception, so a failed lookup or cast
 * ends the handler silently.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core;
using CylaLia.Core.Preview.Report.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.ProductionOrders;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DocumentPrint;
using CylaLia.Core.Preview.Report;
using CylaLia.Core.ComponentModel;
using CylaLia.ProcessForce.Database.ProductionOrders;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;
using CylaLia.Core.Preview;
using System.Security.Principal;
using System.Security.AccessControl;
using Directory = System.IO.Directory;
using Path = System.IO.Path;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = GetForm(FormUID, itemEvent);
                // The cast assumes UD_StsAdj is a ComboBoxConfig. If it is another type, the
                // InvalidCastException is caught below and the flag is left unchanged.
                ComboBoxConfig cmbLine = (ComboBoxConfig)(form.ItemFactory.GetItem("UD_StsAdj"));
                cmbLine.Config.TableNameAliasAsNameFromUD = false;
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = GetForm(FormUID, itemEvent);
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var item = GetItem(FormUID, itemEvent);
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var item = GetItem(FormUID, itemEvent);
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var item = GetItem(FormUID, itemEvent);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
