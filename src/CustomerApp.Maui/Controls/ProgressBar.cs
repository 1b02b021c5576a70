/*
 * Paints a bar on a Skia canvas: a base rectangle filling the whole view, then a segment 16% of
 * the view's width whose left edge sits at Progress times the width. Every bindable property
 * shares one change handler that calls InvalidateSurface, so any change schedules a repaint. Each
 * repaint rebuilds its rectangles from that pass's surface size. The segment is filled with
 * ProgressColor, or with a white-GradientColor-white gradient when UseGradient is true.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
namespace CustomerApp.Controls;

public class ProgressBar : SKCanvasView
{
	/// <summary>
	/// Read as a fraction of the width with no clamping: 0 puts the segment at the left edge, while
	/// at 0.9 its right edge falls at 1.06 times the width, partly off the canvas.
	/// </summary>
	public static readonly BindableProperty ProgressProperty =
		BindableProperty.Create(
			nameof(Progress),
			typeof(float),
			typeof(ProgressBar),
			defaultValue: 0f,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnBindablePropertyChanged);

	public static readonly BindableProperty ProgressColorProperty =
		BindableProperty.Create(
			nameof(ProgressColor),
			typeof(Color),
			typeof(ProgressBar),
			defaultValue: Colors.BlueViolet,
			BindingMode.OneWay,
			propertyChanged: OnBindablePropertyChanged);

	/// <summary>
	/// Read only when UseGradient is true; ProgressColor is read only when it is false.
	/// </summary>
	public static readonly BindableProperty GradientColorProperty =
 BindableProperty.Create(
			nameof(GradientColor),
			typeof(Color),
			typeof(ProgressBar),
			defaultValue: Colors.BlueViolet,
			BindingMode.OneWay,
			propertyChanged: OnBindablePropertyChanged);

	public static readonly BindableProperty BaseColorProperty =
	 BindableProperty.Create(
				nameof(BaseColor),
				typeof(Color),
				typeof(ProgressBar),
				defaultValue: Colors.LightGray,
				BindingMode.OneWay,
				propertyChanged: OnBindablePropertyChanged);

	public static readonly BindableProperty UseRangeProperty =
			BindableProperty.Create(
					nameof(UseRange),
					typeof(bool),
					typeof(ProgressBar),
					false,
					BindingMode.OneWay,
					propertyChanged: OnBindablePropertyChanged);

	public static readonly BindableProperty LowerRangeValueProperty =
		 BindableProperty.Create(
					nameof(LowerRangeValue),
					typeof(float),
					typeof(ProgressBar),
					0f,
					BindingMode.OneWay,
					propertyChanged: OnBindablePropertyChanged);

	public static readonly BindableProperty UpperRangeValueProperty =
		BindableProperty.Create(
				nameof(UpperRangeValue),
				typeof(float),
				typeof(ProgressBar),
				0f,
				BindingMode.OneWay,
				propertyChanged: OnBindablePropertyChanged);

	public static readonly BindableProperty UseGradientProperty =
			BindableProperty.Create(
					nameof(UseGradient),
					typeof(bool),
					typeof(ProgressBar),
					false,
					BindingMode.OneWay,
					propertyChanged: OnBindablePropertyChanged);

	/// <summary>
	/// Set at the start of each paint and read by DrawBase and DrawProgress, so those two draw
	/// correctly only when called from OnPaintSurface.
	/// </summary>
	SKRect _drawRect;
	SKImageInfo _info;

	public float Progress
	{
		get => (float)GetValue(ProgressProperty);
		set => SetValue(ProgressProperty, value);
	}

	public Color ProgressColor
	{
		get => (Color)GetValue(ProgressColorProperty);
		set => SetValue(ProgressColorProperty, value);
	}

	public Color GradientColor
	{
		get => (Color)GetValue(GradientColorProperty);
		set => SetValue(GradientColorProperty, value);
	}

	public Color BaseColor
	{
		get => (Color)GetValue(BaseColorProperty);
		set => SetValue(BaseColorProperty, value);
	}

	public bool UseRange
	{
		get => (bool)GetValue(UseRangeProperty);
		set => SetValue(UseRangeProperty, value);
	}

	public float LowerRangeValue
	{
		get => (float)GetValue(LowerRangeValueProperty);
		set => SetValue(LowerRangeValueProperty, value);
	}

	public float UpperRangeValue
	{
		get => (float)GetValue(UpperRangeValueProperty);
		set => SetValue(UpperRangeValueProperty, value);
	}

	public bool UseGradient
	{
		get => (bool)GetValue(UseGradientProperty);
		set => SetValue(UseGradientProperty, value);
	}

	SKCanvas _canvas = new SKCanvas(new SKBitmap());

	/// <summary>
	/// With pixel scaling honoured, the surface is sized in physical pixels, so _info.Width and
	/// Height are pixel counts.
	/// </summary>
	public ProgressBar() => IgnorePixelScaling = false;

	static void OnBindablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		((ProgressBar)bindable).InvalidateSurface();
	}

	protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		base.OnPaintSurface(e);

		_canvas = e.Surface.Canvas;
		// Clearing first removes the previous frame, so a segment at an old position does not
		// linger after Progress moves.
		_canvas.Clear();
		_info = e.Info;
		_drawRect = new SKRect(0, 0, _info.Width, _info.Height);

		// The base is drawn before the progress segment, so the segment is painted over the base
		// rather than hidden beneath it.
		DrawBase();
		DrawProgress();
	}

	void DrawBase()
	{
		using var basePath = new SKPath();
		basePath.AddRect(_drawRect);

		_canvas.DrawPath(
			path: basePath,
			new SKPaint { Style = SKPaintStyle.Fill, Color = BaseColor.ToSKColor(), IsAntialias = true });
	}

	void DrawProgress()
	{
		using var progressPath = new SKPath();
		// Example: a width of 300 and Progress 0.25 give left 300 × 0.25 = 75 and right 300 × 0.41
		// = 123, a segment 48 px wide at full height.
		var progressSize = new SKRect(_info.Width * Progress, 0, _info.Width * (Progress + 0.16f), _info.Height);
		progressPath.AddRect(progressSize);

		using var paint = new SKPaint
		{
			Style = SKPaintStyle.Fill,
			IsAntialias = true
		};
		

		if (UseGradient)
		{
			// The gradient runs horizontally across the segment only: white at its left edge, full
			// GradientColor 20% of the way along (about 9.6 px into a 48 px segment), then back to
			// white at its right edge.
			paint.Shader = SKShader.CreateLinearGradient(
				new SKPoint(progressSize.Left, _drawRect.MidY),
				new SKPoint(progressSize.Right, _drawRect.MidY),
				new[] { Colors.White.ToSKColor(), GradientColor.ToSKColor(), Colors.White.ToSKColor() },
				new float[] { 0f, 0.2f, 1f },
				SKShaderTileMode.Clamp);
		}
		else paint.Color = ProgressColor.ToSKColor();

		_canvas.DrawPath(
			path: progressPath,
			paint);
	}
}
