/*
 * Handles SAP Business One UI item events for forms of type DORBEFEN_InvReg, which HandleEvent
 * uses to filter events. After the form loads, a RectangleResizer is built from default dimensions
 * read from the form's XML definition, falling back to 500 by 700. Before each matrix load, a
 * counter in the form's "Load" user data source decides whether that load is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Logging;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    internal class InventoryRegisterEventHandler : ApplicationItemEvent
    {
        #region Constructor

        /// <summary>
        /// Starts with the resizing flag on and an empty validatingControls list.
        /// </summary>
        public InventoryRegisterEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Event Handler OnMatrixLoadBefore
        /// </summary>
        /// <param name="FormUID">SAP Form UID</param>
        /// <param name="itemEvent">SAP Item Event</param>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                // Example: a stored "2" cancels this load and stores "1". The next load is also
                // cancelled and stores "0", and later loads proceed. If reading or converting the
                // value throws, the exception is swallowed and the load proceeds.
                var iLoadCounter = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (iLoadCounter > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (iLoadCounter - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        ///     Event Handler OnFormLoadAfter
        /// </summary>
        /// <param name="FormUID">SAP Form UID</param>
        /// <param name="itemEvent">SAP Item Event</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            try
            {
                var defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, $@"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, $@"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");

                // A zero from either read discards both values, so the resizer never mixes a read
                // dimension with a fallback one.
                if(defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch(Exception)
            {
                // Any failure while reading the XML gives the same fallback, so resizer is set
                // after every form load.
                resizer = new RectangleResizer(500, 700);
            }
            
            // The flag is set again on each form load, not only in the constructor.
            isInitResizing = true;
        }

        /// <summary>
        ///     Event Handler HandleEvent
        /// </summary>
        /// <param name="itemEvent">SAP Item Event</param>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_InvReg are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_InvReg";
        }

        #endregion
    }
}
