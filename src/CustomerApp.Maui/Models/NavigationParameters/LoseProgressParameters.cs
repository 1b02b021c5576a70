/*
 * Carries the title, message and button texts for a lose-progress confirmation, plus an edit-mode
 * flag.
 */
namespace CustomerApp.Models.NavigationParameters
{
	public sealed class LoseProgressParameters
	{
		/// <summary>
		/// Every property is get-only, so an instance cannot change after construction. IsEdit is
		/// false unless it is passed.
		/// </summary>
		public LoseProgressParameters(string title, string message, string acceptText, string cancelText, bool isEdit = false)
		{
			Title = title;
			Message = message;
			AcceptText = acceptText;
			CancelText = cancelText;
			IsEdit = isEdit;
		}

		public string Title { get; }
		public string Message { get; }
		public string AcceptText { get; }
		public string CancelText { get; }
		public bool IsEdit { get; }
	}
}
