/*
 * Draws a calendar day cell: a label showing Day and, on a SkiaSharp canvas, a filled circle
 * behind it and a small indicator dot below its center. Bindable properties carry the colors, text
 * and visibility flags. A change to any of them, or to IsVisible, pushes Day and IndicatorColor
 * into the label and invalidates the canvas. OnPainting then redraws both shapes from the current
 * property values.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
    public partial class MonthDayCircle : ContentView
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(MonthDayCircle), Color.Transparent);
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(MonthDayCircle), Color.Transparent);
        public static readonly BindableProperty DayProperty = BindableProperty.Create(nameof(Day), typeof(string), typeof(MonthDayCircle));
        public static readonly BindableProperty DayCircleIsVisibleProperty = BindableProperty.Create(nameof(DayCircleIsVisible), typeof(bool), typeof(MonthDayCircle), false);
        public static readonly BindableProperty IndicatorIsVisibleProperty = BindableProperty.Create(nameof(IndicatorIsVisible), typeof(bool), typeof(MonthDayCircle), false);


        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set { SetValue(IndicatorColorProperty, value); }
        }

        public string Day
        {
            get { return (string)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }

        public bool DayCircleIsVisible
        {
            get { return (bool)GetValue(DayCircleIsVisibleProperty); }
            set { SetValue(DayCircleIsVisibleProperty, value); }
        }

        public bool IndicatorIsVisible
        {
            get { return (bool)GetValue(IndicatorIsVisibleProperty); }
            set { SetValue(IndicatorIsVisibleProperty, value); }
        }

        public MonthDayCircle()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (string.IsNullOrEmpty(propertyName))
                return;

            // Only these properties affect the label or the drawing; any other property change
            // skips the refresh.
            if (propertyName == IsVisibleProperty.PropertyName
                || propertyName == ColorProperty.PropertyName
                || propertyName == IndicatorColorProperty.PropertyName
                || propertyName == DayProperty.PropertyName
                || propertyName == DayCircleIsVisibleProperty.PropertyName
                || propertyName == IndicatorIsVisibleProperty.PropertyName)
            {
                UpdateLabelProperties();
                skview.InvalidateSurface();
            }
        }

        private void UpdateLabelProperties()
        {
            this.dayLabel.Text = Day;
            // The day number takes the indicator color, the same as the dot; Color is used only
            // for the circle fill.
            this.dayLabel.TextColor = IndicatorColor;
        }

        void OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            // Ratio of canvas pixels to view units; for example, an 80-pixel surface in a
            // 40-unit-high view gives 2, which scales the dot offset.
            double dpi = (double)e.Info.Height / (double)((SKCanvasView)sender).Height;

            SKImageInfo imageInfo = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            canvas.Clear(SKColors.Transparent);

            int centerX = imageInfo.Width / 2;
            int centerY = imageInfo.Height / 2;
            // Largest circle that fits the surface: a 100 x 80 pixel surface gives center (50, 40)
            // and radius 40.
            int radius = Math.Min(centerX, centerY);

            // When the flag is false the circle is still drawn, but in transparent paint, so
            // nothing shows.
            using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = DayCircleIsVisible ? Color.ToSKColor() : Color.Transparent.ToSKColor() })
            {
                canvas.DrawCircle(centerX, centerY, radius, paint);
            }

            using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = IndicatorIsVisible ? IndicatorColor.ToSKColor() : Color.Transparent.ToSKColor() })
            {
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                double screenDensity = mainDisplayInfo.Density;

                int sizeFaphImage = 4;
                // The dot radius is a fixed pixel size, 4, or 2 on screens with density under 1.5,
                // and is not scaled by dpi.
                if (screenDensity < 1.5)
                {
                    sizeFaphImage = 2;
                }

                // The dot sits 8 view units below the center; with dpi 2 and center y 40 it lands
                // at y 56.
                canvas.DrawCircle(centerX, centerY + (float)(8 * dpi), sizeFaphImage, paint);
            }
        }
    }
}
