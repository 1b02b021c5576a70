// Missing own controls: the banner carousel (pages from ItemsSource, auto slide every DelayTime ms) and its dots.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CustomerApp.Controls
{
    public class CarouselLayout : CarouselView
    {
        public static readonly BindableProperty SelectedItemProperty = CurrentItemProperty;

        bool autoSlide;

        public bool FlagClick { get; set; }

        public int DelayTime { get; set; }

        public bool AutoSlide
        {
            get => autoSlide;
            set
            {
                if (value && !autoSlide) Device.BeginInvokeOnMainThread(Slide);
                autoSlide = value;
            }
        }

        void Slide() => Device.StartTimer(TimeSpan.FromMilliseconds(Math.Max(DelayTime, 1)), () =>
        {
            if (!AutoSlide || Parent == null) return false;
            var count = ItemsSource?.Cast<object>().Count() ?? 0;
            if (count > 1) Position = (Position + 1) % count;
            Slide();
            return false;
        });
    }

    public class PagerIndicatorDots : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PagerIndicatorDots),
            propertyChanged: (b, o, n) => ((PagerIndicatorDots)b).Dots());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots),
            propertyChanged: (b, o, n) => ((PagerIndicatorDots)b).Dots());

        public PagerIndicatorDots() { Orientation = StackOrientation.Horizontal; }

        public double DotSize { get; set; }

        public Color DotColor { get; set; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        void Dots()
        {
            Children.Clear();
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                Children.Add(new BoxView { WidthRequest = DotSize, HeightRequest = DotSize, Color = DotColor, Opacity = Equals(item, SelectedItem) ? 1 : 0.3 });
        }
    }
}
