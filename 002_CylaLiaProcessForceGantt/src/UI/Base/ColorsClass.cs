/*
 * Shared static fill and outline brushes for three task states, each outline a darker shade of its
 * fill; converters hand out these same instances instead of creating new ones.
 */
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.UI.Base
{
    class ColorsClass
    {
        //Blue
        public static Brush Started = new SolidColorBrush(Color.FromRgb(67, 104, 188));
        public static Brush StartedStroke = new SolidColorBrush(Color.FromRgb(24, 52, 115));
        //Yellow
        public static Brush Scheduled = new SolidColorBrush(Color.FromRgb(253, 215, 39));
        public static Brush ScheduledStroke = new SolidColorBrush(Color.FromRgb(216, 183, 34));
        //Green
        public static Brush Released = new SolidColorBrush(Color.FromRgb(37, 213, 2));
        public static Brush ReleasedStroke = new SolidColorBrush(Color.FromRgb(28, 163, 1));
    }
} 
