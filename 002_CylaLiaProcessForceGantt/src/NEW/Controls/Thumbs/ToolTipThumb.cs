/*
 * A thumb that moves whatever it is bound to while dragged: a ContentControl DataContext by its
 * margin, or a Point DataContext by replacing it; errors are logged, not thrown.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public class ToolTipThumb : System.Windows.Controls.Primitives.Thumb
    {
        public override void OnApplyTemplate()
        {
            // Removing before adding keeps a single handler attached when the template is applied
            // more than once.
            DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(ToolTipThumb_DragDelta);
            base.OnApplyTemplate();
            DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(ToolTipThumb_DragDelta);
        }

        private void ToolTipThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            try
            {
                if (this.DataContext is System.Windows.Controls.ContentControl)
                {
                    // The margin is shifted by the drag change, and its right and bottom become
                    // zero.
                    var marg = (this.DataContext as System.Windows.Controls.ContentControl).Margin;
                    (this.DataContext as System.Windows.Controls.ContentControl).Margin = new System.Windows.Thickness(marg.Left + e.HorizontalChange, marg.Top + e.VerticalChange, 0, 0);
                }
                else if (this.DataContext is System.Windows.Point)
                {
                    // Point is a struct, so the shifted copy must be assigned back to DataContext
                    // to take effect.
                    var point = (System.Windows.Point)this.DataContext;
                    point.X = point.X + e.HorizontalChange;
                    point.Y = point.Y + e.VerticalChange;
                    this.DataContext = point;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }
    }
}
