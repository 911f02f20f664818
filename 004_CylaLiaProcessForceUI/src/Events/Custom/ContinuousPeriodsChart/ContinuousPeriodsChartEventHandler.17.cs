/*
 * Handles events for forms whose type is "DORBEFEN_ConPerChart", which HandleEvent selects by form
 * type. Pressing "closeBtn" closes the form. On load, a RectangleResizer is built from default
 * dimensions read from the form's XML layout. Later resize events make it resize the "rectangle"
 * item. On close, the form's UID is removed from a static map on ContinuousPeriodsChartForm. A
 * flag, set by the constructor and by load, makes the next resize event skip resizing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    using System;
    using static System.Environment;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;

    /// <summary>
    /// The continuous periods chart event handler.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.Log()]
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Starts true so the first resize event reaching this handler does not resize the
            // rectangle.
            this.isFormResizedForInitialization = true;
        }

        /// <inheritdoc/>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <inheritdoc/>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Height and width come from the layout XML under the working directory,
                    // looked up with the "DORBEFEN_ConPerChart_" prefix. If either is 0, or
                    // reading throws, the fixed fallback of 500 by 620 is used.
                    var h = RectangleResizer.GetDefaultHeight($@"{CurrentDirectory}\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                    var w = RectangleResizer.GetDefaultWidth($@"{CurrentDirectory}\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                    if (h == 0 || w == 0)
                    {
                        this.rectangleResizer = new RectangleResizer(500, 620);
                    }
                    else
                    {
                        this.rectangleResizer = new RectangleResizer(h, w);
                    }
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(500, 620);
                }

                // Re-arms the skip, so the next resize event after load leaves the rectangle
                // alone.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Drops this form's entry from the static dictionary keyed by form UID once the
                // form has closed.
                if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                {
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <inheritdoc/>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events once the skip flag is off. The flag is
                // cleared below on every call, so a before-action event also consumes the skip.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "rectangle");
                }

                this.isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <inheritdoc/>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any other form type is declined.
                return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
