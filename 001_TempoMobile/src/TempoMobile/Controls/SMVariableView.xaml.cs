/*
 * A circular gauge drawn with SkiaSharp, with labels for a title, a value and a total. Assigning a
 * Model picks the colours, the arc length, the rotation and the fill percentage from the model's
 * variable and accumulation type, and stores them in private properties. A change to Model,
 * StrokeWidth or IsVisible invalidates the canvas, and the paint handler then reads those stored
 * properties to draw a background arc and a progress arc over it with the same geometry. The text
 * properties are copied straight into their labels, and the total is shown only for the Bolsa
 * accumulation type.
 */
using System;
using System.Runtime.CompilerServices;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using FenveRix.Extensions;
using Color = Xamarin.Forms.Color;

namespace TempoMobile.Controls
{
    public partial class SMVariableView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(SMVariableView), string.Empty,
                propertyChanged: OnTitleChanged);

        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create("Model", typeof(DrawingModel), typeof(SMVariableView), null, 
                propertyChanged: OnModelChanged);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create("StrokeWidth", typeof(float), typeof(SMVariableView), 1.0F,
                propertyChanged: OnStrokeWidthChanged);

        public static readonly BindableProperty ValueTextProperty =
            BindableProperty.Create("ValueText", typeof(string), typeof(SMVariableView), string.Empty,
                propertyChanged: OnValueTextChanged);

        public static readonly BindableProperty TotalValueTextProperty =
            BindableProperty.Create("TotalValueText", typeof(string), typeof(SMVariableView), string.Empty,
                propertyChanged: OnTotalValueTextChanged);


        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public DrawingModel Model
        {
            get => (DrawingModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }

        public string TotalValueText
        {
            get => (string)GetValue(TotalValueTextProperty);
            set => SetValue(TotalValueTextProperty, value);
        }

        public int CuttingAngle { get; set; }

        /// <summary>
        /// These are filled by OnModelChanged and read only while painting. Before any model is
        /// assigned they keep their defaults.
        /// </summary>
        private float StartAngle { get; set; }
        private float SweepAngle { get; set; }
        private float RotateAngle { get; set; }
        private double Value { get; set; }
        private double MaxValue { get; set; }
        private Color BackgroundStrokeColor { get; set; }
        private Color StrokeColor { get; set; }

        public SMVariableView()
        {
            InitializeComponent();
            lblFecha.TextColor = Color.Gray.Lighten(0.1);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // Redrawing is only requested here. The paint handler reads the stored properties when
            // it runs later.
            if (propertyName == "IsVisible" || propertyName == "Model" || propertyName == "StrokeWidth" )
            {
                skview.InvalidateSurface();
            }
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SMVariableView)bindable).titleLabel.Text = (string)newValue;
        }

        private static void OnStrokeColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SMVariableView)bindable).StrokeColor = (Xamarin.Forms.Color)newValue;
        }

        private static void OnStrokeWidthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SMVariableView)bindable).StrokeWidth = (float)newValue;
        }

        private static void OnModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null model returns early, so the gauge keeps whatever colours and angles the
            // previous model set.
            if (newValue == null)
            {
                return;
            }

            var view = (SMVariableView)bindable;
            var backgroundStrokeColor = Color.Gray;            
            var strokeColor = Color.Transparent;
            var maxValue = 100;
            var value = 0;

            // A cumulative variable is drawn as a full ring at 100%, coloured by whether its
            // formatted text contains a minus sign. StartAngle is not reset in this branch.
            if (view.Model.TipoVariable == eTipoVariable.Acumulado)
            {
                if (view.Model.ValorFormateado.Contains("-"))
                {
                    strokeColor = Color.Red;
                }
                else
                {
                    strokeColor = Color.Green;
                }
                view.SweepAngle = 360f;
                view.RotateAngle = 90f;
                value = 100;
            }
            else if (view.Model.TipoAcumulado == eTipoAcumulado.Bolsa)
            {
                backgroundStrokeColor = Color.Orange;
                // The 300° arc starts at 0° (3 o'clock) and is turned by 120°, so it runs from
                // 120° to 420° (60°). That leaves a 60° gap centred on the bottom of the ring.
                view.StartAngle = 0f;
                view.SweepAngle = 300f;
                view.RotateAngle = 120f;
                // The label is set here as well as in OnTotalValueTextChanged, so the total
                // appears whichever of Model or TotalValueText is assigned first.
                view.labelTotalValue.Text = view.TotalValueText ?? string.Empty;
                // The result lands in an int, so the percentage is truncated: Valor 30 and
                // ValorTotal 120 give 25, which becomes a 75° stroke out of 300°. A non-positive
                // total fills the arc completely.
                value = view.Model.ValorTotal > 0 ? view.Model.Valor * 100 / view.Model.ValorTotal : 100;
                strokeColor = view.Model.Valor > 0 ? Color.Green : Color.Orange;
            }
            else if (view.Model.TipoAcumulado == eTipoAcumulado.Saldo)
            {
                view.SweepAngle = 360f;
                view.RotateAngle = 90f;
                value = 100;
                strokeColor = view.Model.Valor >= 0 ? Color.Green : Color.Red;
            }            

            // When neither type matches, this applies the defaults: a gray background, a
            // transparent stroke and a value of 0. The angles keep their earlier values.
            view.BackgroundStrokeColor = backgroundStrokeColor;
            view.StrokeColor = strokeColor;
            view.MaxValue = maxValue;
            view.Value = value;

        }

        private static void OnValueTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SMVariableView)bindable).labelValue.Text = (string)newValue;
        }

        private static void OnTotalValueTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (SMVariableView)bindable;
            // The total text is cleared for any model that is not Bolsa, or when there is no model
            // yet.
            if (view.Model != null && view.Model.TipoAcumulado == eTipoAcumulado.Bolsa)
            {
                view.labelTotalValue.Text = (string) newValue;
            }
            else
            {
                view.labelTotalValue.Text = string.Empty;
            }
        }

        /// <summary>
        /// The product is negative only when exactly one argument is negative. A zero on either
        /// side yields false.
        /// </summary>
        private static bool DifferentSign(long value, long maxValue)
        {
            return (value * maxValue) < 0;
        }

        private void OnPainting(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;
            // The drawing uses the largest centred square. For example, a 300×200 surface gives
            // size 200 and a shift of (50, 0). The halving is integer division, done before the
            // cast.
            var size = Math.Min(info.Width, info.Height);
            canvas.Translate((float)((info.Width - size) / 2), (float)((info.Height - size) / 2));

            canvas.Clear();
            canvas.Save();
            // The rotation pivots on the square's centre and is undone by Restore. This way the
            // rotation turns both arcs the same way without changing the StartAngle the arcs
            // share.
            canvas.RotateDegrees(RotateAngle, size / 2, size / 2);

            // The background is drawn first, so the progress arc is painted on top of it.
            DrawBackgroundCircle(info, canvas);
            DrawProgressCircle(info, canvas);

            canvas.Restore();
        }

        private void DrawBackgroundCircle(SKImageInfo info, SKCanvas canvas)
        {
            var paint = new SKPaint
            {
                Color = BackgroundStrokeColor.ToSKColor(),
                StrokeWidth = StrokeWidth,
                IsStroke = true,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round
            };
            DrawCircle(info, canvas, paint, SweepAngle);
        }

        private void DrawProgressCircle(SKImageInfo info, SKCanvas canvas)
        {
            // MaxValue is set to 100 by every model assignment, so the ratio is the percentage
            // divided by 100.
            var ratio = (float)Value / (float)MaxValue;

            var strokeAngle = SweepAngle * ratio;

            var paint = new SKPaint
            {
                Color = StrokeColor.ToSKColor(),
                StrokeWidth = StrokeWidth,
                IsStroke = true,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round
            };
            DrawCircle(info, canvas, paint, strokeAngle);
        }

        private void DrawCircle(SKImageInfo info, SKCanvas canvas, SKPaint paint, float angle)
        {
            var size = Math.Min(info.Width, info.Height);

            using (var path = new SKPath())
            {
                // The oval is inset by the whole stroke width on each side. A stroke only reaches
                // half its width outside the path, so the line and its round caps stay inside the
                // square. For example, size 200 with width 10 gives a rectangle from 10 to 190.
                var oval = new SKRect(StrokeWidth, StrokeWidth, size - StrokeWidth, size - StrokeWidth);
                path.AddArc(oval, StartAngle, angle);

                canvas.DrawPath(path, paint);
            }
        }
    }
}
