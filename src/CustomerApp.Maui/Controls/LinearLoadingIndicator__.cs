/*
 * Draws a pill-shaped track in a base color and, while IsRunning is true, a gradient band that
 * sweeps left to right across it. Setting IsRunning to true starts an async loop. Every 8 ms the
 * loop moves the band 14 pixels, wraps it back once it passes the right edge, and requests a
 * repaint. Each paint recomputes the band width and corner radius from the current surface size.
 * BaseColor is cached as an SKColor when it changes, while GradientColor is read fresh on every
 * paint.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace CustomerApp.Controls
{
    public class LinearLoadingIndicator : SKCanvasView
    {
        /// <summary>
        /// A change is converted into _baseColor and triggers a repaint; a value that is not a
        /// Color falls back to light gray.
        /// </summary>
        public static readonly BindableProperty BaseColorProperty = BindableProperty.Create(nameof(BaseColor), typeof(Microsoft.Maui.Graphics.Color), typeof(LinearLoadingIndicator), Colors.LightGray, BindingMode.OneWay, propertyChanged: OnBindablePropertyChanged);
        /// <summary>
        /// Has no change callback, so a new gradient color shows up only on the next repaint.
        /// </summary>
        public static readonly BindableProperty GradientColorProperty = BindableProperty.Create(nameof(GradientColor), typeof(Microsoft.Maui.Graphics.Color), typeof(LinearLoadingIndicator), Colors.BlueViolet, BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// Switching this to true starts the animation loop and switching it to false stops it.
        /// </summary>
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(LinearLoadingIndicator), false, BindingMode.OneWay, propertyChanged: OnIsRunningPropertyChanged);

        /// <summary>
        /// Left edge of the band in pixels; it is not reset on stop, so a restart resumes from the
        /// same spot.
        /// </summary>
        private float _rectX;
        /// <summary>
        /// Prevents a second loop from starting and is the flag the running loop checks to stop.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// Each paint overwrites this starting value with a third of the surface width.
        /// </summary>
        private float _rectWidth = 100; // Width of the shimmer effect
        private SKColor _baseColor = SKColors.LightGray;

        /// <summary>
        /// Saved by paint so the loop knows the width to wrap at; before the first paint its width
        /// is zero.
        /// </summary>
        private SKImageInfo _info;

        public LinearLoadingIndicator()
        {
            IgnorePixelScaling = false;
        }

        public Microsoft.Maui.Graphics.Color BaseColor
        {
            get => (Microsoft.Maui.Graphics.Color)GetValue(BaseColorProperty);
            set => SetValue(BaseColorProperty, value);
        }

        public Microsoft.Maui.Graphics.Color GradientColor
        {
            get => (Microsoft.Maui.Graphics.Color)GetValue(GradientColorProperty);
            set => SetValue(GradientColorProperty, value);
        }

        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            _info = e.Info;

            SKCanvas? canvas = e.Surface.Canvas;
            canvas.Clear();

            _info = e.Info;
            // For example, a 300-pixel-wide surface gives a 100-pixel band; integer division
            // truncates any remainder.
            _rectWidth = _info.Width / 3;
            // Half the height rounds both ends fully into semicircles.
            int radius = _info.Height / 2;
            // Draw the base color
            using (var basePaint = new SKPaint())
            {
                basePaint.Color = _baseColor;
                basePaint.Style = SKPaintStyle.Fill;
                basePaint.IsAntialias = true;
                SKRoundRect roundRect = new SKRoundRect(
                    new SKRect(0, 0, _info.Width, _info.Height), 
                    radius, 
                    radius);
	            canvas.DrawRoundRect(roundRect, basePaint);

            }

            // Draw the shimmer effect
            if (IsRunning)
            {
                SKColor gradientColor = GradientColor.ToSKColor();
                // An alpha of 0x1A (26 of 255) makes the band's edges about 10% opaque.
                SKColor gradientColorWithAlpha = gradientColor.WithAlpha(0x1A);
                SKColor[] shimmerColors = new SKColor[] {
                    gradientColorWithAlpha,
                    gradientColor ,
                    gradientColorWithAlpha,
                };

                // Faint at both ends and full color in the middle, so the band fades out on each
                // side.
                float[] colorPositions = new float[] { 0.0f, 0.5f, 1.0f };

                // The gradient spans exactly the band's x range, so it moves along with the band.
                using (var shader = SKShader.CreateLinearGradient(
                    new SKPoint(_rectX, 0),
                    new SKPoint(_rectX + _rectWidth, 0),
                    shimmerColors,
                    colorPositions,
                    SKShaderTileMode.Clamp))
                {
                    using (var shimmerPaint = new SKPaint())
                    {
                        shimmerPaint.Shader = shader;
                        shimmerPaint.Style = SKPaintStyle.Fill;
                        shimmerPaint.IsAntialias = true;
                        SKRoundRect roundRect = new SKRoundRect(
                            new SKRect(
                                _rectX, 
                                0, 
                                _rectX + _rectWidth, 
                                _info.Height), 
                            radius, 
                            radius);
                        canvas.DrawRoundRect(roundRect, shimmerPaint);
                    }
                }
            }
        }

        private static void OnBindablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            LinearLoadingIndicator sKCanvasView = (LinearLoadingIndicator)bindable;
            sKCanvasView._baseColor =newValue is Microsoft.Maui.Graphics.Color sKColor ? sKColor.ToSKColor() : SKColors.LightGray;
            ((LinearLoadingIndicator)bindable).InvalidateSurface();
        }

        private static void OnIsRunningPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Ignores any value that is not a bool.
            if (newvalue is not bool) return;
            var value = (bool)newvalue;

            if (value)
                ((LinearLoadingIndicator)bindable).StartAnimation();
            else
                ((LinearLoadingIndicator)bindable).StopAnimation();
        }

        /// <summary>
        /// A call while the loop is already running returns at once. The loop ends on the first
        /// check after _isAnimating turns false.
        /// </summary>
        private async void StartAnimation()
        {
            if (_isAnimating)
                return;

            _isAnimating = true;

            while (_isAnimating)
            {
                await Task.Delay(8);

                // Trace for a 300-pixel width: the band starts at 0, passes 300 after 22 steps (at
                // 308), then restarts at -100.
                _rectX += 14; // Move the rectangle by 14 pixels

                // Reset the position of the rectangle
                if (_rectX > _info.Width)
                {
                    // Restarting one band width to the left lets the band slide in from
                    // off-screen.
                    _rectX = -_rectWidth;
                }

                InvalidateSurface();
            }
        }

        /// <summary>
        /// The loop only notices this after its current delay, so one more step may still be drawn.
        /// </summary>
        private void StopAnimation()
        {
            _isAnimating = false;
        }
    }
}
