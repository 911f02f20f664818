/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ConPerChart. On load it builds a
 * RectangleResizer from the default size in the form's XML definition. Later resize events use it
 * to resize the "rectangle" item. The close button closes the form, and closing the form removes
 * its UID from the static CapacityCalendarFormUids map shared with ContinuousPeriodsChartForm. A
 * flag makes the first resize event after construction or load skip resizing.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
    {
        [EnableEvent("DORBEFEN_ConPerChart")]
        [ExtremeLogging]
        partial class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
        {
            public ContinuousPeriodsChartEventHandler() : base()
            {
                // Set before any load so that a resize event arriving first does not call Resize
                // while rectangleResizer has not been assigned by OnFormLoadAfter.
                this.isFormResizedForInitialization = true;
            }

            /// <summary>
            /// Triggered when item is pressed
            /// </summary>
            /// <param name="FormUID">Unique Form ID</param>
            public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
            {
                // The form is closed in the before-phase of the press on the item with UID
                // "closeBtn"; presses on any other item are ignored.
                if (itemEvent.ItemUID == "closeBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
            }

            /// <summary>
            /// Triggered after the form is loaded
            /// </summary>
            /// <param name="FormUID">Unique Form ID</param>
            public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
            {
                try
                {
                    int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                    // A zero from either lookup counts as a missing size, so the fixed 500 height
                    // by 620 width is used instead, the same fallback as when reading the XML
                    // throws.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        this.rectangleResizer = new RectangleResizer(500, 620); 
                    }
                    else
                    {
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(500, 620);
                }
                // Re-arms the skip so the resize event that follows the load leaves the layout as
                // loaded.
                this.isFormResizedForInitialization = true;
            }


            /// <summary>
            /// Triggered after the form is closed
            /// </summary>
            /// <param name="FormUID">Unique Form ID</param>
            public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
            {
                // Keeps the shared map from holding UIDs of forms that are no longer open.
                if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                {
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
                }
            }

            /// <summary>
            /// Triggered after the form is resized, this includes first initialization too
            /// </summary>
            /// <param name="FormUID">Unique Form ID</param>
            public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
            {
                // Resizing happens only in the after-phase and only once the initialization skip
                // has been consumed.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "rectangle");
                }
                // Cleared on every call, before- or after-phase, so only one event is skipped per
                // load.
                this.isFormResizedForInitialization = false;
            }
            public override bool HandleEvent(ref PItemEvent itemEvent)
            {
                // Only an exact, case-sensitive match on the form type makes this handler accept
                // the event.
                return itemEvent.FormTypeEx == @"DORBEFEN_ConPerChart";
            }
        }
    }
