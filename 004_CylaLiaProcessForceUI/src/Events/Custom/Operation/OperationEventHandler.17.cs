/*
 * Handles form events for an operation form and fills name columns of its "PerRes" data table from
 * code columns. Both fill methods pass a code column, a target column and a lookup delegate to the
 * shared data-table tool. After a resize, the form first goes to the restore helper and then to
 * the layout resizer.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Components;
using CylaLia.Core.UI.Events.Args;

using CylaLia.ProcessForce.UI.ChooseFromLists.Custom.Operation;
using CylaLia.ProcessForce.UI.MenuEvents.Custom.Document;
using CylaLia.ProcessForce.UI.MenuEvents.UDO.Operations.ProductionOrderOperations;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.AddOnInstaller.Events.Custom.Operation;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.DataSources;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.DataSources.Events;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Events.UDO.Operation;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools.StaticControls;
using CylaLia.ProcessForce.Models.Extensions;
using CylaLia.ProcessForce.UI.ChooseFromLists.Custom.Operation.Helpers;
using CylaLia.ProcessForce.Models.EventHandlers.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Needs a data table named "PerRes" on the form; GetResourcePropertyName turns U_PrpCode
        /// values into PrpName values.
        /// </summary>
        public static void FillResPropname(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }



        /// <summary>
        /// Passes an empty string as the first argument, so only the property code drives the
        /// lookup.
        /// </summary>
        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }


        /// <summary>
        /// Same pattern as FillResPropname, turning U_WordCode values into U_WordName values
        /// through GetResourceWordName.
        /// </summary>
        public static void FillResWordName(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }



        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        #region Events
        #region Resize Form
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper's DisableEventAfterResize flag is set, the whole resize
                // handling is skipped.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {

                    var frm = itemEvent.CurrentForm;
                    formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
                    // The restore helper runs first; the layout resize is applied only to a
                    // visible form.
                    if (frm.Visible)
                        formresizer.Resize(ref frm);

                }

            }

            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }

        }
        #endregion
        #endregion

    }
}
