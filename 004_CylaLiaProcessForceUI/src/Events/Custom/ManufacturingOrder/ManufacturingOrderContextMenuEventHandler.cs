/*
 * Declares a context-menu handler, switched on by the EnableEvent attribute, whose constructor
 * sets two fixed code strings, empty or sentinel starting values and an empty number list, plus
 * two empty nested classes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        private readonly string inventoryGenEntryCode;
        private readonly string inventoryGenExitCode;
        private string manufacturingOrderDocEntry;
        private int _draftDocEntry;
        private Random rand;
        /// <summary>
        /// Only the reference is readonly, so items can still be added to or removed from the list.
        /// </summary>
        private readonly List<int> documentNumbers;

        public ManufacturingOrderContextMenuEventHandler()
        {
            inventoryGenEntryCode = "59";
            inventoryGenExitCode = "60";
            manufacturingOrderDocEntry = string.Empty;
            // Starts at -1 until a draft entry is assigned.
            _draftDocEntry = -1;
            rand = new Random();
            documentNumbers = new List<int>();
        }

        internal sealed partial class SerialNumber
        {
        }

        internal sealed partial class BatchNumber
        {
        }
    }
}
