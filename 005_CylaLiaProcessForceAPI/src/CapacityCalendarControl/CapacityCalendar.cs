using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.CapacityCalendarControl
{
    /// <summary>
    /// The continuous periods chart of a capacity calendar (the ActiveX control "ct.pf.periods.control"
    /// of the Continuous Periods Chart screen): each period added with Add2 is drawn as a bar from its
    /// start to its end, as high as its availability in percent.
    /// </summary>
    [ComVisible(true)]
    [ProgId("ct.pf.periods.control")]
    public class CapacityCalendar : UserControl
    {
        private readonly List<Tuple<double, DateTime, DateTime>> periods = new List<Tuple<double, DateTime, DateTime>>();

        public CapacityCalendar()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        /// <summary>The periods added so far: availability (percent), start, end.</summary>
        public IList<Tuple<double, DateTime, DateTime>> Periods
        {
            get { return periods.AsReadOnly(); }
        }

        /// <summary>Adds a period: { availability in percent, start, end }.</summary>
        public void Add2(object[] values)
        {
            periods.Add(Tuple.Create(
                Convert.ToDouble(values[0], CultureInfo.InvariantCulture),
                Convert.ToDateTime(values[1], CultureInfo.InvariantCulture),
                Convert.ToDateTime(values[2], CultureInfo.InvariantCulture)));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (periods.Count == 0 || Width < 2 || Height < 2)
            {
                return;
            }
            DateTime from = DateTime.MaxValue, to = DateTime.MinValue;
            double top = 100.0;
            foreach (var p in periods)
            {
                if (p.Item2 < from) from = p.Item2;
                if (p.Item3 > to) to = p.Item3;
                if (p.Item1 > top) top = p.Item1;
            }
            double span = Math.Max((to - from).TotalSeconds, 1.0);
            using (var brush = new SolidBrush(Color.SteelBlue))
            {
                foreach (var p in periods)
                {
                    float x1 = (float)((p.Item2 - from).TotalSeconds / span * (Width - 1));
                    float x2 = (float)((p.Item3 - from).TotalSeconds / span * (Width - 1));
                    float h = (float)(p.Item1 / top * (Height - 1));
                    e.Graphics.FillRectangle(brush, x1, Height - 1 - h, Math.Max(x2 - x1, 1f), h);
                }
            }
        }
    }
}
