// Stand-in for Xamarin.Forms: RefreshView's Command, run when a refresh starts (IsRefreshing turns true); SwipeView with its SwipeItems, whose SwipeItem raises Invoked when tapped.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public partial class RefreshView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Make<RefreshView, ICommand>("Command");

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsRefreshing) && IsRefreshing && Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }

    public class SwipeView : ContentView
    {
        SwipeItems left, right;

        public SwipeItems LeftItems { get => left; set => Adopt(left = value); }
        public SwipeItems RightItems { get => right; set => Adopt(right = value); }

        void Adopt(SwipeItems items)
        {
            foreach (var i in items) i.Parent = this;
            items.CollectionChanged += (s, e) => { foreach (var i in e.NewItems?.OfType<SwipeItem>() ?? Enumerable.Empty<SwipeItem>()) i.Parent = this; };
        }

        /// <summary>The content, then the items a swipe shows.</summary>
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(left ?? Enumerable.Empty<SwipeItem>()).Concat(right ?? Enumerable.Empty<SwipeItem>());
    }

    public class SwipeItems : ObservableCollection<SwipeItem> { }

    public class SwipeItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Make<SwipeItem, string>("Text");
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Make<SwipeItem, Color>("BackgroundColor");

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }

        public event EventHandler Invoked;

        /// <summary>The user swiped the row and tapped this item.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendInvoked() => Invoked?.Invoke(this, EventArgs.Empty);
    }
}
