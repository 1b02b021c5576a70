/*
 * An image button whose SourcePath is given a .svg extension and set as Source; for example,
 * "icons/home.png" becomes "icons/home.svg" and "home" becomes "home.svg".
 */
using System.IO;
using SkiaSharp;

namespace CustomerApp.Controls;

public class SvgImageButton : ImageButton
{
	public static readonly BindableProperty SourcePathProperty = BindableProperty.Create(nameof(SourcePath), typeof(string), typeof(SvgImageButton), propertyChanged: OnSourcePathChanged);

	static void OnSourcePathChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		var customImageButton = bindable as SvgImageButton;

		if (customImageButton is null)
			return;

		// A null SourcePath fails this match, so Source keeps whatever it held before.
		if (newvalue is not string newvalueAsString)
			return;

		var svgImagePath = Path.ChangeExtension(newvalueAsString, "svg");

		customImageButton.Source = svgImagePath;
	}

	public string SourcePath
	{
		get { return (string)GetValue(SourcePathProperty); }
		set { SetValue(SourcePathProperty, value); }
	}
}
