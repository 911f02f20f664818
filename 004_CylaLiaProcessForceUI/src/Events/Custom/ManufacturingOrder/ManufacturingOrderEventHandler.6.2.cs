/*
 * Belongs to the manufacturing order event handler: a static constructor gives the class's shared
 * static fields their starting values, and two helpers fill in names on a SAPbouiCOM DataTable.
 * Each helper walks every row, reads U_WordCode and, when it is non-empty, writes the name from
 * ItemUtils.Technology.GetWordName into the WordName column of the same row.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Data.ReportManager;
using CylaLia.Core.Messages;
using CylaLia.Core.Navigation;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Utils;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Managers;
using CylaLia.ProcessForce.UI.RowDataLoaders;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Database.Queries;
using SAPbouiCOM.Framework;
using CylaLia.Core.DI.Documents.Details;
using CylaLia.ProcessForce.UI.RowDataLoaders.ManufacturingOrder;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Forms.Core;
using CylaLia.Core.DI.Documents;
using CylaLia.ProcessForce.UI.Events.Helpers.ManufacturingOrder;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.UI.Services.ExtendedSearch;
using CylaLia.ProcessForce.UI.Events.Extensions.ManufacturingOrder;
using Newtonsoft.Json;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Dto;
using CylaLia.ProcessForce.UI.Services.Models;
using CylaLia.ProcessForce.UI.Services.Defaults;
using CylaLia.ProcessForce.UI.Services.UserFields;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Database.Queries.MorItems;
using CylaLia.ProcessForce.API.Models.IntercompanyService;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        #region FormInfoPanel

        private static readonly List<int> _resourceColumnsIndexes;
       
        #endregion

        /// <summary>
        /// Runs once per application domain, before the first static member access or instance
        /// creation, so these values are in place before any event handling.
        /// </summary>
        static ManufacturingOrderEventHandler()
        {
            _resourceColumnsIndexes = null;
            formUid = string.Empty;
            // -1 is below any valid row index, so it cannot be mistaken for a real row.
            SalesOrderCFLRowNo = -1;
            // Item identifiers kept as exact strings, including numeric UIDs such as "23" and
            // their "_t" variants.
            itemsthatThrowsTReschedulingMsgBox = new string[] { "RtgCodeET", "Factor", "Quantity", "OprRscGrd", "23", "23_t", "24", "24_t", "Operation" };
        }

        public static void FillWordCodesNamesOperation(SAPbouiCOM.DataTable DT)
        {

            // An empty table skips the loop, so nothing is written.
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode", i);
                // Rows whose code is null or empty are skipped, and their WordName keeps its
                // current value.
                if (!string.IsNullOrEmpty(WordCode))
                {
                    // The first argument is always an empty string, and the returned name goes
                    // back to the same row index i.
                    string name = ItemUtils.Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, name);
                }

            }
        }

        /// <summary>
        /// Same row walk as the operation variant, with the same U_WordCode and WordName column
        /// names.
        /// </summary>
        public static void FillWordCodesNamesResources(SAPbouiCOM.DataTable DT)
        {

            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    string name = ItemUtils.Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, name);
                }

            }
        }
    }
}
