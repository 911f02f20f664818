/*
 * Declares the static state and constructors of the batch generator menu handler: a flag, a form
 * reference and a list of batch items that every instance of the handler shares, plus a nested
 * item type whose two number strings start out empty.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core6.Licensing.Management;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DataServices;
using CylaLia.ProcessForce.API.Documents.PP;
using CylaLia.ProcessForce.API.Documents.PP.Operation;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UDOClasses;
using CylaLia.ProcessForce.API.Wrapper;
using CylaLia.ProcessForce.Database.Quantities;
using CylaLia.ProcessForce.DataContractModels;
using CylaLia.ProcessForce.Models.CostAccounting;
using CylaLia.ProcessForce.Models.Items;
using CylaLia.ProcessForce.Models.Manufacturing;
using CylaLia.ProcessForce.Services;
using CylaLia.ProcessForce.SQL;
using CylaLia.ProcessForce.UI.Events.PPOperation.PickList.PickItemEntry;
using DlhSoft.ProjectData;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SapQuery;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Static, so one value is shared by all instances; it is false until assigned.
        /// </summary>
        public static bool OpenungAuto;
        /// <summary>
        /// Static form reference shared across instances; it is null until assigned.
        /// </summary>
        public static SAPbouiCOM.Form batchesFormAuto;
        /// <summary>
        /// Because an explicit static constructor is declared, the static field initializers run
        /// just before the type is first used.
        /// </summary>
        static BatchGeneratorMenuEventHandler()
        {
        }

        public BatchGeneratorMenuEventHandler()
        {

        }
        internal partial class BatchGenerateItem
        {
            public BatchGenerateItem()
            {
                // Starting both strings empty instead of null lets callers read them before they
                // are assigned.
                MorNumber = String.Empty;
                PickNumer = String.Empty;
            }
        }
        /// <summary>
        /// Created once when the type is initialized and starts empty; all instances add to and
        /// read the same list.
        /// </summary>
        internal static List<BatchGenerateItem> OnOpenBatchSelectorData = new List<BatchGenerateItem>();
    }
}
