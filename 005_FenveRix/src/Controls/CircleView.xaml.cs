/*
 * Renders a filled circle and a small indicator dot with SkiaSharp, plus a label defined in XAML.
 * Any change to the bindable properties or to IsVisible copies Text and IndicatorColor to the
 * label and invalidates the canvas. The canvas then raises OnPainting, which redraws everything
 * from the current property values.
 */
using System;
using System.Runtime.CompilerServices;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenveRix.Controls;

public partial class CircleView : ContentView
{
    public static readonly BindableProperty ColorProperty =
    BindableProperty.Create(nameof(Color), typeof(Color), typeof(CircleView), Color.Transparent, BindingMode.Default);

    public static readonly BindableProperty IndicatorColorProperty =
        BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(CircleView), Color.Transparent, BindingMode.Default);

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(CircleView), null, BindingMode.Default);

    public static readonly BindableProperty CircleIsVisibleProperty =
        BindableProperty.Create(nameof(CircleIsVisible), typeof(bool), typeof(CircleView), false, BindingMode.Default);

    public static readonly BindableProperty IndicatorIsVisibleProperty =
        BindableProperty.Create(nameof(IndicatorIsVisible), typeof(bool), typeof(CircleView), false, BindingMode.Default);

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }
    public Color IndicatorColor
    {
        get => (Color)GetValue(IndicatorColorProperty);
        set => SetValue(IndicatorColorProperty, value);
    }
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    public bool CircleIsVisible
    {
        get => (bool)GetValue(CircleIsVisibleProperty);
        set => SetValue(CircleIsVisibleProperty, value);
    }
    public bool IndicatorIsVisible
    {
        get => (bool)GetValue(IndicatorIsVisibleProperty);
        set => SetValue(IndicatorIsVisibleProperty, value);
    }

    public CircleView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Bindable property changes arrive here under the name passed to Create. That name matches
    /// nameof, so each listed case catches its property.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (string.IsNullOrEmpty(propertyName))
            return;

        switch (propertyName)
        {
            case nameof(IsVisible):
            case nameof(Color):
            case nameof(IndicatorColor):
            case nameof(Text):
            case nameof(CircleIsVisible):
            case nameof(IndicatorIsVisible):
                UpdateLabelProperties();
                skview.InvalidateSurface();
                break;
        }
    }

    private void UpdateLabelProperties()
    {
        // The label text takes IndicatorColor, not Color.
        lbl.Text = Text;
        lbl.TextColor = IndicatorColor;
    }
    void OnPainting(object sender, SKPaintSurfaceEventArgs e)
    {
        // Ratio of canvas pixels to layout units; for example, a 200-pixel surface on a view 100
        // units high gives 2.
        var dpi_factor = (double)e.Info.Height / ((SKCanvasView)sender).Height;

        var surface = e.Surface;
        var canvas = surface.Canvas;

        // Clearing first keeps the previous frame from showing through the transparent parts.
        canvas.Clear(SKColors.Transparent);

        int width_2 = e.Info.Width / 2;
        int height_2 = e.Info.Height / 2;
        // These are integer halves of the surface. A 300 by 200 surface gives a centre of 150,100
        // and a radius of 100, the largest circle that fits.
        int min_2 = Math.Min(width_2, height_2);

        // Dibujar el círculo principal
        using (SKPaint paint = new SKPaint())
        {
            paint.IsAntialias = true;
            paint.Style = SKPaintStyle.Fill;
            // Hidden parts are painted transparent rather than skipped, so every redraw runs the
            // same drawing steps.
            paint.Color = CircleIsVisible ? Color.ToSKColor() : Color.Transparent.ToSKColor();
            canvas.DrawCircle(width_2, height_2, min_2, paint);
        }

        // Dibujar el punto indicador en la parte inferior
        using (SKPaint paint = new SKPaint())
        {
            paint.IsAntialias = true;
            paint.Style = SKPaintStyle.Fill;
            paint.Color = IndicatorIsVisible ? IndicatorColor.ToSKColor() : Color.Transparent.ToSKColor();    
            // The dot sits 10 layout units below the centre, scaled to pixels (20 pixels at a
            // factor of 2). Its radius of 4 is in pixels and is not scaled.
            canvas.DrawCircle(width_2, height_2 + (float)(10 * dpi_factor), 4, paint);
        }
    }
}
