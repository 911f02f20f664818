/*
 * The static constructor gives BatchGeneratorMenuEventHandler's shared static state its starting
 * values: automatic opening off, no automatic batches form, and an empty list for batch-selector
 * data. The BatchGenerateItem constructor starts MorNumber and PickNumer as empty strings, so a
 * new item never has them null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.Menu;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.SAP.BatchSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.DataRecords;
using CylaLia.Core.DI.PForce;
using CylaLia.ProcessForce.API.DataRecords;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI;
using CylaLia.Core.Translations;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Documents.Inventory;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        static BatchGeneratorMenuEventHandler()
        {
            OpenungAuto = false;
            batchesFormAuto = null;
            // The list is created once per type load, and every use of the handler shares the same
            // instance.
            OnOpenBatchSelectorData = new List<BatchGenerateItem>();
        }
        internal partial class BatchGenerateItem
        {
            public BatchGenerateItem()
            {
                MorNumber = String.Empty;
                PickNumer = String.Empty;
            }
        }
    } //class BatchGeneratorMenuEventHandler
} //namespace BatchGenerateHandling
