/*
 * Moves an element on a Canvas by dragging. Each drag delta adds the horizontal and vertical
 * change to Canvas.Left and Canvas.Top of the event's source, unless the static DragEnable switch
 * is off. Errors are logged.
 */
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public class ShortageThumb : Thumb
    {
        #region Fields
        /// <summary>
        /// Static, so turning it off stops dragging for every ShortageThumb at once.
        /// </summary>
        public static bool DragEnable = true;
        #endregion Fields

        #region Methods

        public override void OnApplyTemplate()
        {
            // Removing first keeps a reapplied template from subscribing the handler twice.
            DragDelta -= ToolTipThumb_DragDelta;

            base.OnApplyTemplate();

            DragDelta += ToolTipThumb_DragDelta;
        }

        private void ToolTipThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (DragEnable)
                {
                    var element = e.Source as UIElement;

                    Canvas.SetLeft(element, Canvas.GetLeft(element) + e.HorizontalChange);
                    Canvas.SetTop(element, Canvas.GetTop(element) + e.VerticalChange);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        #endregion Methods
    }
}
