/*
 * A rounded grey placeholder box whose opacity pulses while it is visible: every 1.5 s a timer
 * fades it to 0.5 over 750 ms, then back to 1 over another 750 ms.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CustomerApp.Helpers;
using Microsoft.Maui.Controls.Shapes;
using System.ComponentModel;

namespace CustomerApp.Controls;

public sealed class SkeletonView : BoxView
{
	bool _isAnimating;

	public SkeletonView()
	{
		Color = ResourceHelper.Get<Color>("ACGrey3");
		CornerRadius = 6;

		StartAnimation();

        this.PropertyChanged += SkeletonView_PropertyChanged;
	}

    private void SkeletonView_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
		if (e.PropertyName == nameof(IsVisible))
		{
			StartAnimation();
		}
    }

    void StartAnimation()
	{
		// _isAnimating stops a second timer from starting; the timer clears it once IsVisible is
		// false, so a later IsVisible change can start a new one.
		if (_isAnimating) return;
		_isAnimating = true;

		Dispatcher.StartTimer(TimeSpan.FromSeconds(1.5), () =>
		{
			this.FadeTo(0.5, 750, Easing.CubicInOut).ContinueWith(x =>
			{
				this.FadeTo(1, 750, Easing.CubicInOut);
			});

			_isAnimating = IsVisible;
			return IsVisible;
		});
	}
}
