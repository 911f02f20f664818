/*
 * Builds magnet zones around the chart positions of interval starts and finishes, then maps a
 * position to the date of the first zone that contains it. Positions come from the control's
 * working positions once, at construction, and are not updated afterwards.
 */
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs.Helpers
{
    internal class MovingMagnetHelper
    {
        private System.Collections.Generic.List<MovingItem> Data = new System.Collections.Generic.List<MovingItem>();

        /// <summary>
        /// Each interval adds two zones, start then finish, each spanning aprox either side: a
        /// start at position 100 with aprox 5 covers 95 to 105, ends included.
        /// </summary>
        public MovingMagnetHelper(double aprox, System.Collections.Generic.IEnumerable<DlhSoft.Windows.Data.TimeInterval> times, DlhSoft.Windows.Controls.GanttChartViewBase control)
        {
            foreach (var item in times)
            {
                var val = control.GetWorkingPosition(item.Start);
                var thelp = new MovingItem()
                {
                    FromValue = val - aprox,
                    ToValue = val + aprox,
                    Date = item.Start,
                    start = true
                };

                Data.Add(thelp);
                var val2 = control.GetWorkingPosition(item.Finish);
                var thelp2 = new MovingItem()
                {
                    FromValue = val2 - aprox,
                    ToValue = val2 + aprox,
                    Date = item.Finish,
                    start = false
                };

                Data.Add(thelp2);
            }
        }

        /// <summary>
        /// Checks only finish zones and returns the first matching finish date in insertion order;
        /// Date.MinValue means no match.
        /// </summary>
        public System.DateTime CheckStart(double position)
        {
            foreach (var item in Data.Where(p => !p.start))
            {
                if (item.FromValue <= position && item.ToValue >= position)
                    return item.Date;
            }

            return DlhSoft.Windows.Data.Date.MinValue;
        }

        /// <summary>
        /// Mirror of CheckStart over the start zones.
        /// </summary>
        public System.DateTime CheckEnd(double position)
        {
            foreach (var item in Data.Where(p => p.start))
            {
                if (item.FromValue <= position && item.ToValue >= position)
                    return item.Date;
            }

            return DlhSoft.Windows.Data.Date.MinValue;
        }
    }

    public class MovingItem
    {
        public double FromValue { set; get; }
        public double ToValue { set; get; }
        public System.DateTime Date { set; get; }
        public bool start { set; get; }
    }
}
