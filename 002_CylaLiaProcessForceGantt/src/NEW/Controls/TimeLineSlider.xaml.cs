/*
 * Code-behind for a WPF timeline slider that maps dates between SliderMinValue and SliderMaxValue
 * to horizontal pixels. Its callbacks treat MinuteRatio as pixels per minute. The selection
 * (SelectedStartDate plus SelectedDuration) is drawn as a ghost through GhostLeft and GhostWidth,
 * whose pixel values are turned back into GhostStartDate and GhostEndDate. Changes to the range,
 * ratio or duration run UpdateGhost, which sets GhostLeft and then GhostWidth; their own callbacks
 * then recompute the ghost dates. Coercion keeps the start inside the range and the duration
 * between one hour and the time left before SliderMaxValue.
 */
using CylaLia.ProcessForce.Gantt.NEW.Converters;
using CylaLia.ProcessForce.Gantt.NEW.Properties;
using CylaLia.ProcessForce.Gantt.NEW.ViewModel.Gantt.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for TimeLineSlider.xaml
    /// </summary>
    public partial class TimeLineSlider : UserControl
    {
        /// <summary>
        /// Left edge of the timeline. Its default comes from DateTime.Today evaluated once, when
        /// the type initialises, not per instance. Each change reruns UpdateGhost.
        /// </summary>
        public DateTime SliderMinValue
        {
            get { return (DateTime)GetValue(SliderMinValueProperty); }
            set { SetValue(SliderMinValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SliderMinValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SliderMinValueProperty =
            DependencyProperty.Register("SliderMinValue", typeof(DateTime), typeof(TimeLineSlider), new PropertyMetadata(DateTime.Today.AddDays(-7), new PropertyChangedCallback(UpdateGhost)));

        public Brush BackgroundImage
        {
            get { return (Brush)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BackgroundImage.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register("BackgroundImage", typeof(Brush), typeof(TimeLineSlider), new PropertyMetadata(Brushes.Brown));

        /// <summary>
        /// Ghost's left edge in pixels from SliderMinValue. UpdateGhost and SelectedStartChanged
        /// write it, and each change is converted back into GhostStartDate.
        /// </summary>
        public double GhostLeft
        {
            get { return (double)GetValue(GhostLeftProperty); }
            set { SetValue(GhostLeftProperty, value); }
        }

        // Using a DependencyProperty as the backing store for GhostLeft.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GhostLeftProperty =
            DependencyProperty.Register("GhostLeft", typeof(double), typeof(TimeLineSlider), new PropertyMetadata(50.0, new PropertyChangedCallback(GhostLeftChanged)));
        /// <summary>
        /// Converts the new left offset to minutes by dividing by MinuteRatio; a zero ratio gives 0
        /// minutes rather than a division error. Example: 144 px at 0.1 px/min is 1440 minutes, so
        /// GhostStartDate becomes SliderMinValue plus one day and GhostEndDate that plus
        /// SelectedDuration.
        /// </summary>
        private static void GhostLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sliderMin = (DateTime)d.GetValue(SliderMinValueProperty);
            var ratio = (decimal)d.GetValue(MinuteRatioProperty);
            var posX = (double)e.NewValue;

            var minutes = ratio != 0 ? (decimal)posX / ratio : 0;
            // An unset range start (DateTime.MinValue) collapses both ghost dates to that value
            // and skips the date arithmetic.
            if(sliderMin==DateTime.MinValue)
            {
                d.SetValue(GhostStartDateProperty, sliderMin);
                d.SetValue(GhostEndDateProperty, sliderMin);
                return;
            }
            // GhostStartDate is clamped by CoerceSelectedStartDate. GhostEndDate is built from the
            // same unclamped sum plus SelectedDuration.
            d.SetValue(GhostStartDateProperty, sliderMin.AddMinutes((double)minutes));
            var selDur = (TimeSpan)d.GetValue(SelectedDurationProperty);
            d.SetValue(GhostEndDateProperty, sliderMin.AddMinutes((double)minutes) + selDur);

        }

        /// <summary>
        /// Ghost width in pixels; each change moves GhostEndDate and leaves GhostStartDate as it
        /// is.
        /// </summary>
        public double GhostWidth
        {
            get { return (double)GetValue(GhostWidthProperty); }
            set { SetValue(GhostWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for GhostWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GhostWidthProperty =
            DependencyProperty.Register("GhostWidth", typeof(double), typeof(TimeLineSlider), new PropertyMetadata(10.0, new PropertyChangedCallback(GhostWidthChanged)));
        /// <summary>
        /// Uses the current GhostStartDate as the base: end = start + width / MinuteRatio minutes,
        /// or the start itself when the ratio is zero. Example: at 0.1 px/min, a 432 px width is
        /// 4320 minutes, so the end falls three days after the start.
        /// </summary>
        private static void GhostWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sliderMin = (DateTime)d.GetValue(GhostStartDateProperty);
            var ratio = (decimal)d.GetValue(MinuteRatioProperty);
            var width = (double)e.NewValue;

            var minutes = ratio != 0 ? (decimal)width / ratio : 0;          
            d.SetValue(GhostEndDateProperty, sliderMin.AddMinutes((double)minutes));

        }

        /// <summary>
        /// Date at the ghost's left edge. It is derived from GhostLeft and clamped by the same
        /// coercion as SelectedStartDate, and it has no change callback.
        /// </summary>
        public DateTime GhostStartDate
        {
            get { return (DateTime)GetValue(GhostStartDateProperty); }
            set { SetValue(GhostStartDateProperty, value); }
        }

        // Using a DependencyProperty as the backing store for GhostStartDate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GhostStartDateProperty =
            DependencyProperty.Register("GhostStartDate", typeof(DateTime), typeof(TimeLineSlider), new PropertyMetadata(DateTime.Today, null, new CoerceValueCallback(CoerceSelectedStartDate)));

        public DateTime GhostEndDate
        {
            get { return (DateTime)GetValue(GhostEndDateProperty); }
            set { SetValue(GhostEndDateProperty, value); }
        }

        // Using a DependencyProperty as the backing store for GhostEndDate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GhostEndDateProperty =
            DependencyProperty.Register("GhostEndDate", typeof(DateTime), typeof(TimeLineSlider), new PropertyMetadata(DateTime.Today.AddDays(1)));

        public Visibility GhostVisibility
        {
            get { return (Visibility)GetValue(GhostVisibilityProperty); }
            set { SetValue(GhostVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for GhostVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GhostVisibilityProperty =
            DependencyProperty.Register("GhostVisibility", typeof(Visibility), typeof(TimeLineSlider), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Recomputes the ghost's pixels from dates. Left = (SelectedStartDate − SliderMinValue) in
        /// minutes × MinuteRatio, and width = SelectedDuration in minutes × MinuteRatio. Example: a
        /// start one day after the minimum, 0.1 px/min and a three-day duration give left 144 and
        /// width 432.
        /// </summary>
        private static void UpdateGhost(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sliderMin = (DateTime)d.GetValue(SliderMinValueProperty);
            var ratio = (decimal)d.GetValue(MinuteRatioProperty);
            var selectedStart = (DateTime)d.GetValue(SelectedStartDateProperty);
            var selectedDuration = (TimeSpan)d.GetValue(SelectedDurationProperty);
            var selectedEnd = (TimeSpan)d.GetValue(SelectedDurationProperty);
            var selectedOffsetInMinutes = (decimal)(selectedStart - sliderMin).TotalMinutes;
            decimal offsetLeft = selectedOffsetInMinutes * ratio;

            var durationsInMinutes = (decimal)selectedEnd.TotalMinutes;
            decimal offsetWidth = durationsInMinutes * ratio;
            // Left is set before width so that GhostWidthChanged reads the GhostStartDate that
            // GhostLeftChanged has just updated. Each callback runs only when its pixel value
            // actually changes.
            d.SetValue(GhostLeftProperty, (double)offsetLeft);
            d.SetValue(GhostWidthProperty, (double)offsetWidth);

        }

        /// <summary>
        /// Right edge of the timeline. Coercion reads it to cap SelectedStartDate and
        /// SelectedDuration, and each change reruns UpdateGhost.
        /// </summary>
        public DateTime SliderMaxValue
        {
            get { return (DateTime)GetValue(SliderMaxValueProperty); }
            set { SetValue(SliderMaxValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SliderMaxValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SliderMaxValueProperty =
            DependencyProperty.Register("SliderMaxValue", typeof(DateTime), typeof(TimeLineSlider), new PropertyMetadata(DateTime.Today.AddDays(7), new PropertyChangedCallback(UpdateGhost)));

        /// <summary>
        /// Start of the selection; it is coerced into the range, and each change moves
        /// StartDatePosition and the ghost.
        /// </summary>
        public DateTime SelectedStartDate
        {
            get { return (DateTime)GetValue(SelectedStartDateProperty); }
            set { SetValue(SelectedStartDateProperty, value); }
        }
        protected static bool ChangingInternaly = true;
        // Using a DependencyProperty as the backing store for SelectedStartDate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedStartDateProperty =
            DependencyProperty.Register("SelectedStartDate", typeof(DateTime), typeof(TimeLineSlider), new PropertyMetadata( DateTime.Today.AddDays(-1), new PropertyChangedCallback(SelectedStartChanged), new CoerceValueCallback(CoerceSelectedStartDate)));

        /// <summary>
        /// Converts the coerced start into a pixel offset the same way UpdateGhost does and writes
        /// it to StartDatePosition and GhostLeft. Setting GhostLeft then recomputes the ghost dates
        /// through GhostLeftChanged.
        /// </summary>
        private static void SelectedStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ratio = (decimal)d.GetValue(MinuteRatioProperty);
            var selectedStart = (DateTime)e.NewValue;
            var sliderMin = (DateTime)d.GetValue(SliderMinValueProperty);
            var sliderMax = (DateTime)d.GetValue(SliderMaxValueProperty);
            var selectedOffsetInMinutes = (decimal)(selectedStart - sliderMin).TotalMinutes;
            double offsetLeft = (double)(selectedOffsetInMinutes * ratio);
            d.SetValue(StartDatePositionProperty, offsetLeft);
            d.SetValue(GhostLeftProperty, offsetLeft);

        }

        public double StartDatePosition
        {
            get { return (double)GetValue(StartDatePositionProperty); }
            set { SetValue(StartDatePositionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StartDatePosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StartDatePositionProperty =
            DependencyProperty.Register("StartDatePosition", typeof(double), typeof(TimeLineSlider), new PropertyMetadata(0.0));

        /// <summary>
        /// A change here reruns UpdateGhost, which takes the width from SelectedDuration.
        /// </summary>
        public double StartDateDuration
        {
            get { return (double)GetValue(StartDateDurationProperty); }
            set { SetValue(StartDateDurationProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StartDateDuration.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StartDateDurationProperty =
            DependencyProperty.Register("StartDateDuration", typeof(double), typeof(TimeLineSlider), new PropertyMetadata(10.0, new PropertyChangedCallback(UpdateGhost)));
        /// <summary>
        /// Shared by SelectedStartDate and GhostStartDate. A date before SliderMinValue becomes
        /// SliderMinValue. A date after a set SliderMaxValue becomes SliderMaxValue minus
        /// SelectedDuration, so with a three-day duration it lands three days before the maximum.
        /// An unset maximum (MinValue) disables the upper bound.
        /// </summary>
        private static object CoerceSelectedStartDate(DependencyObject d, object value)
        {
            var sliderMin = (DateTime)d.GetValue(SliderMinValueProperty);
            var sliderMax = (DateTime)d.GetValue(SliderMaxValueProperty);
            var val = (DateTime)value;
            if (sliderMin > val)
            {
                return sliderMin;
            }
            else if (sliderMax < val && sliderMax != DateTime.MinValue)
            {
                var duration = (TimeSpan)d.GetValue(SelectedDurationProperty);
                return sliderMax - duration;
            }
            return value;
        }

        /// <summary>
        /// Pixels per minute as used by the ghost conversions. The constructor binds it through
        /// TimeLineRatioConverter, and each change reruns UpdateGhost.
        /// </summary>
        public decimal MinuteRatio
        {
            get { return (decimal)GetValue(MinuteRatioProperty); }
            set { SetValue(MinuteRatioProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MinuteRatio.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinuteRatioProperty =
            DependencyProperty.Register("MinuteRatio", typeof(decimal), typeof(TimeLineSlider), new PropertyMetadata(100M, new PropertyChangedCallback(UpdateGhost)));

        /// <summary>
        /// Length of the selection, coerced by CoerceSelectedDuration; each change reruns
        /// UpdateGhost.
        /// </summary>
        public TimeSpan SelectedDuration
        {
            get { return (TimeSpan)GetValue(SelectedDurationProperty); }
            set { SetValue(SelectedDurationProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedDuration.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedDurationProperty =
            DependencyProperty.Register("SelectedDuration", typeof(TimeSpan), typeof(TimeLineSlider), new PropertyMetadata(TimeSpan.FromDays(3), new PropertyChangedCallback(UpdateGhost), new CoerceValueCallback(CoerceSelectedDuration)));
        /// <summary>
        /// Writes the minutes between SliderMinValue and SliderMaxValue divided by ActualWidth into
        /// MinuteRatio. Example: a 14-day range (20160 minutes) over 1008 px gives 20. A zero
        /// ActualWidth makes the decimal division throw DivideByZeroException. The local value
        /// replaces the binding set in the constructor.
        /// </summary>
        public static void UpdatePixelRatio(DependencyObject onbject)
        {

            var width = (double)onbject.GetValue(FrameworkElement.ActualWidthProperty);
            var day = (DateTime)onbject.GetValue(SliderMinValueProperty);
            decimal ratio = (decimal)((DateTime)onbject.GetValue(SliderMaxValueProperty) - day).TotalMinutes / (decimal)width;
            onbject.SetValue(MinuteRatioProperty, ratio);
        }
        /// <summary>
        /// Durations of one hour or less become exactly one hour; longer ones are cut to
        /// SliderMaxValue minus SelectedStartDate. Example: a seven-day request with the maximum
        /// five days after the start becomes five days. The hour floor is checked first, so it wins
        /// even when less than an hour remains.
        /// </summary>
        private static object CoerceSelectedDuration(DependencyObject d, object value)
        {
            var sliderMin = (DateTime)d.GetValue(SliderMinValueProperty);
            var sliderMax = (DateTime)d.GetValue(SliderMaxValueProperty);

            var val = (TimeSpan)value;


            if (val <= TimeSpan.FromHours(1))
            {
                return TimeSpan.FromHours(1);
            }

            var selectedStart = (DateTime)d.GetValue(SelectedStartDateProperty);
            var span = sliderMax - selectedStart;
            if (span < val)
            {
                return span;
            }

            return value;
        }

        public TimeLineSlider()
        {
            InitializeComponent();
            // MinuteRatio follows this MultiBinding over ActualWidth, SliderMinValue,
            // SliderMaxValue and SelectedStartDate of the element named ROOT.
            // TimeLineRatioConverter recomputes the ratio whenever any of these changes, and the
            // new ratio then reruns UpdateGhost.
            var extendedBinding = new MultiBinding();
            TimeLineRatioConverter converter = new TimeLineRatioConverter();
            extendedBinding.Converter = converter;

            Binding b1 = new Binding("ActualWidth");
            b1.ElementName = "ROOT";
            extendedBinding.Bindings.Add(b1);
            Binding b2 = new Binding("SliderMinValue");
            b2.ElementName = "ROOT";
            extendedBinding.Bindings.Add(b2);

            Binding b3 = new Binding("SliderMaxValue");
            b3.ElementName = "ROOT";
            extendedBinding.Bindings.Add(b3);

            Binding b4 = new Binding("SelectedStartDate");
            b4.ElementName = "ROOT";
            extendedBinding.Bindings.Add(b4);

            extendedBinding.NotifyOnSourceUpdated = false;
            this.SetBinding(MinuteRatioProperty, extendedBinding);

        }

    }
}
