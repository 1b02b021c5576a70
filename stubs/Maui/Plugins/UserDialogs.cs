// Stand-in for Acr.UserDialogs (MAUI): the date prompt, shown as an alert that waits for OK, Cancel or a date (yyyy-MM-dd).
using System;
using System.Globalization;
using Microsoft.Maui.StandIn;

namespace Acr.UserDialogs
{
    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate) { Ok = ok; SelectedDate = selectedDate; }
        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
        public bool IsCancellable { get; set; } = true;
        public Action<DatePromptResult> OnAction { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable DatePrompt(DatePromptConfig config);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; private set; } = new UserDialogs();

        public static void Init(object activity) => Instance ??= new UserDialogs();

        public IDisposable DatePrompt(DatePromptConfig config)
        {
            var date = config.SelectedDate ?? DateTime.Today;
            var buttons = config.IsCancellable ? new[] { config.CancelText, config.OkText } : new[] { config.OkText };
            Alert.Show(null, config.Title ?? "Date", date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), buttons).ContinueWith(t =>
            {
                var answer = t.Result;
                var ok = answer == config.OkText || DateTime.TryParseExact(answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                if (ok && (date < config.MinimumDate || date > config.MaximumDate)) ok = false;
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => config.OnAction?.Invoke(new DatePromptResult(ok, date)));
            });
            return null;
        }
    }
}
