// Stand-in for Xamarin.Forms: RefreshView's Command, run when a refresh starts (IsRefreshing turns true).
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
}
