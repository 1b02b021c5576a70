/*
 * Draws a value as an arc gauge: bindable properties hold the current value, range, colours, text
 * and sizes, and changes to the current value, fill colour and stroke size are pushed into an
 * ArcDrawable shown by graphicsView. A new current value is first checked against FigureMaxValue
 * by the validator. The change callback then either shows a dash in the label when the value is
 * under FigureMinValue or hands it to AnimateProgress. AnimateProgress steps the drawable's fill
 * from the maximum down to the new value, and a shared CancellationTokenSource lets a newer value
 * stop an older sweep. Dispose detaches the bindings and the binding context.
 */
using CommunityToolkit.Maui.Core;
using CustomerApp.Drawables;
using System.Windows.Input;

namespace CustomerApp.Views.Components
{
    public partial class Gauge : ContentView, IDisposable
    {
        /// <summary>
        /// Этот дрэбл рисует кисть дуги
        /// </summary>
        private readonly ArcDrawable _drawable;
        /// <summary>
        /// Replaced on every AnimateProgress call that gets past the zero-maximum check; cancelling
        /// the old instance is how a running sweep learns that a newer value has arrived.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// The only property here with a validator; it binds two ways by default.
        /// </summary>
        public static readonly BindableProperty GaugeCurrentValueProperty =
            BindableProperty.Create(nameof(GaugeCurrentValue),
                typeof(double),
                typeof(Gauge),
                propertyChanged: OnCurrentValueChanged,
                validateValue: ValidateCurrVal,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Upper end of the range; ValidateCurrVal and AnimateProgress both read it, and a value of
        /// 0 makes AnimateProgress draw an empty arc.
        /// </summary>
        public static readonly BindableProperty FigureMaxValueProperty =
           BindableProperty.Create(
               nameof(FigureMaxValue),
               typeof(double),
               typeof(Gauge),
               null,
               BindingMode.TwoWay);

        /// <summary>
        /// Lower end of the range; it only decides whether the current value is drawn at all and
        /// does not scale the arc.
        /// </summary>
        public static readonly BindableProperty FigureMinValueProperty =
          BindableProperty.Create(
              nameof(FigureMinValue),
              typeof(double),
              typeof(Gauge),
              null,
              BindingMode.TwoWay);

        /// <summary>
        /// OnFillColorChanged copies the colour onto the drawable without calling Invalidate
        /// itself.
        /// </summary>
        public static readonly BindableProperty FillColorProperty =
          BindableProperty.Create(
              nameof(FillColor),
              typeof(Microsoft.Maui.Graphics.Color),
              typeof(Gauge),
              default(Microsoft.Maui.Graphics.Color),
              BindingMode.TwoWay, propertyChanged: OnFillColorChanged);

        public static readonly BindableProperty GaugeTextProperty =
          BindableProperty.Create(
              nameof(GaugeText),
              typeof(string),
              typeof(Gauge),
              "",
              BindingMode.TwoWay);

        public static readonly BindableProperty AnimateProperty =
         BindableProperty.Create(
             nameof(Animate),
             typeof(bool),
             typeof(Gauge),
             true,
             BindingMode.TwoWay);

        public static readonly BindableProperty ReminderTextProperty =
         BindableProperty.Create(
             nameof(ReminderText),
             typeof(string),
             typeof(Gauge),
             "",
             BindingMode.TwoWay);

        public static readonly BindableProperty ReminderTextVisibleProperty =
     BindableProperty.Create(
         nameof(ReminderTextVisible),
         typeof(bool),
         typeof(Gauge),
         false,
         BindingMode.TwoWay);

        public static readonly BindableProperty ShowNumericFigureProperty =
     BindableProperty.Create(
         nameof(ShowNumericFigure),
         typeof(bool),
         typeof(Gauge),
         true,
         BindingMode.TwoWay);

        public static readonly BindableProperty SizeProperty =
     BindableProperty.Create(
         nameof(Size),
         typeof(int),
         typeof(Gauge),
         105, BindingMode.TwoWay);

        /// <summary>
        /// Default 10.0; OnStrokeSizeChanged copies it to the drawable's StrokeSize.
        /// </summary>
        public static readonly BindableProperty StrokeSizeProperty =
    BindableProperty.Create(
        nameof(StrokeSize),
        typeof(double),
        typeof(Gauge),
        10.0, BindingMode.TwoWay, propertyChanged: OnStrokeSizeChanged);

        public static readonly BindableProperty FigureDisplayFontSizeProperty =
    BindableProperty.Create(
        nameof(FigureDisplayFontSize),
        typeof(double),
        typeof(Gauge),
        34.0, BindingMode.TwoWay);

        public static readonly BindableProperty GaugeTextFontSizeProperty =
    BindableProperty.Create(
        nameof(GaugeTextFontSize),
        typeof(double),
        typeof(Gauge),
        12.0, BindingMode.TwoWay);

        public double FigureMaxValue
        {
            get => (double)GetValue(FigureMaxValueProperty);
            set => SetValue(FigureMaxValueProperty, value);
        }

        public double FigureMinValue
        {
            get => (double)GetValue(FigureMinValueProperty);
            set => SetValue(FigureMinValueProperty, value);
        }

        public Microsoft.Maui.Graphics.Color FillColor
        {
            get => (Microsoft.Maui.Graphics.Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public double GaugeCurrentValue
        {
            get => (double)GetValue(GaugeCurrentValueProperty);
            set => SetValue(GaugeCurrentValueProperty, value);
        }

        public string GaugeText
        {
            get => (string)GetValue(GaugeTextProperty);
            set => SetValue(GaugeTextProperty, value);
        }

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        public string ReminderText
        {
            get => (string)GetValue(ReminderTextProperty);
            set => SetValue(ReminderTextProperty, value);
        }

        public bool ReminderTextVisible
        {
            get => (bool)GetValue(ReminderTextVisibleProperty);
            set => SetValue(ReminderTextVisibleProperty, value);
        }

        public bool ShowNumericFigure
        {
            get => (bool)GetValue(ShowNumericFigureProperty);
            set => SetValue(ShowNumericFigureProperty, value);
        }

        public int Size
        {
            get => (int)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public double StrokeSize
        {
            get => (double)GetValue(StrokeSizeProperty);
            set => SetValue(StrokeSizeProperty, value);
        }

        public double FigureDisplayFontSize
        {
            get => (double)GetValue(FigureDisplayFontSizeProperty);
            set => SetValue(FigureDisplayFontSizeProperty, value);
        }

        public double GaugeTextFontSize
        {
            get => (double)GetValue(GaugeTextFontSizeProperty);
            set => SetValue(GaugeTextFontSizeProperty, value);
        }

        /// <summary>
        /// Created with no default value, so it stays null until something binds or sets it.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(Gauge), defaultBindingMode: BindingMode.TwoWay);
        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// The drawable is created after InitializeComponent and attached to graphicsView, so
        /// _drawable and graphicsView.Drawable refer to the same object.
        /// </summary>
        public Gauge()
        {
            InitializeComponent();
            graphicsView.Drawable = _drawable = new();
        }

        /// <summary>
        /// Rejects any value greater than FigureMaxValue, so the set is refused; values equal to
        /// the maximum or below the minimum pass here.
        /// </summary>
        private static bool ValidateCurrVal(BindableObject b, object value)
        {
            var gauge = (Gauge)b;
            if ((double)value > gauge.FigureMaxValue)
                return false;
            else 
                return true;
        }

        private static void OnCurrentValueChanged(BindableObject b, object oldValue, object newValue)
        {
            var gauge = (Gauge)b;
            double newVal;
            // Values that are not doubles are ignored without touching the label or the drawable.
            if (newValue is double) newVal = (double)newValue;
            else return;

            // Below the minimum the label shows a dash and the arc keeps whatever it drew last;
            // with a range of 0 to 100, a value of -5 gives "-".
            if(newVal < gauge.FigureMinValue)
            {
                gauge.FigureLabel.Text = "-";
                return;
            }

            // Starts the sweep and returns without waiting for it; the Animate property decides
            // whether the fill steps or jumps.
            gauge.AnimateProgress(newVal, gauge.Animate);
        }

        private static void OnFillColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Gauge g = (Gauge)bindable;
              g._drawable.FillColor = (Microsoft.Maui.Graphics.Color)newValue;
        }

        private static void OnStrokeSizeChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            Gauge g = (Gauge)bindable;
            g._drawable.StrokeSize = (double)newvalue;
        }

        /// <summary>
        /// Either steps the fill from FigureMaxValue down to currentValue, redrawing with a 5 ms
        /// pause between steps, or sets the fill in one step when animation is off or the value is
        /// not positive.
        /// </summary>
        private async Task AnimateProgress(double currentValue, bool animate)
        {
            // With a zero maximum there is no range to draw, so both drawable values are zeroed
            // and the arc is redrawn empty; this path returns before any earlier sweep is
            // cancelled.
            if (FigureMaxValue == 0)
            {
                _drawable.FillValue = 0;
                _drawable.MaxValue = 0;
                graphicsView.Invalidate();
                return;
            }
            // Cancel any previous animation.
            cancellationTokenSource.Cancel();
            // Create a new CancellationTokenSource for the new animation.
            cancellationTokenSource = new CancellationTokenSource();
            // The token is captured locally so this call keeps checking its own source even after
            // a later call replaces the field.
            var token = cancellationTokenSource.Token;

            _drawable.MaxValue = FigureMaxValue;
            // The step is a sixtieth of the maximum, so a full sweep has about 60 steps; with
            // maximum 120 each step is 2, and a value of 90 is reached after 16 drawn steps (120,
            // 118, ..., 90).
            var progressRatio = this.FigureMaxValue / 60;
            if (animate && currentValue > 0)
                for (double i = FigureMaxValue; i >= currentValue; i -= progressRatio)
                {
                    // Stops the sweep if the maximum has been set to 0 since it began.
                    if(FigureMaxValue == 0)
                        break;

                    // The counter is rounded to two decimals on every step; since the loop ends
                    // once it falls under currentValue, the last drawn fill is the last step at or
                    // above the value and can sit slightly above it.
                    i = Math.Round(i, 2);
                    _drawable.FillValue = i;

                    graphicsView.Invalidate();
                    // Checked after the redraw, so a superseded sweep still draws one more step
                    // before it stops.
                    if (token.IsCancellationRequested)
                        break;             

                    try
                    {
                        // A cancelled delay throws; the exception is caught, the loop moves to its
                        // next step and the token check above then ends it.
                        await Task.Delay(5, token);
                    }
                    catch(OperationCanceledException)
                    {
                        //we dont need it actually
                    }
                }
            else
            {
                // Used when Animate is false or currentValue is 0 or below, so the arc shows the
                // exact value at once.
                _drawable.FillValue = currentValue;
                graphicsView.Invalidate();
            }
        }

        //remore all bindings
        public void Dispose()
        {
            // Detaches the bindings one property at a time so the gauge stops following its former
            // sources.
            this.RemoveBinding(GaugeCurrentValueProperty);
            this.RemoveBinding(FigureMaxValueProperty);
            this.RemoveBinding(FigureMinValueProperty);
            this.RemoveBinding(FillColorProperty);
            this.RemoveBinding(GaugeCurrentValueProperty);
            this.RemoveBinding(GaugeTextProperty);
            this.RemoveBinding(AnimateProperty);
            this.RemoveBinding(ReminderTextProperty);
            this.RemoveBinding(ReminderTextVisibleProperty);
            this.RemoveBinding(ShowNumericFigureProperty);
            this.RemoveBinding(SizeProperty);
            this.RemoveBinding(StrokeSizeProperty);
            this.RemoveBinding(FigureDisplayFontSizeProperty);
            this.RemoveBinding(GaugeTextFontSizeProperty);

            // Cleared last, so child elements that inherit the binding context no longer resolve
            // against the old object.
            BindingContext = null;
        }
    }
}
