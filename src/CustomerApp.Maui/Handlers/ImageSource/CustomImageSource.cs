/*
 * Defines an image source that names an image by a file string and signals a reload whenever that
 * string changes, so bound images refresh. CustomImageSourceService turns the string into an
 * Android drawable.
 */
namespace CustomerApp.Handlers.ImageSource;

public interface ICustomImageSource : IImageSource
{
    string File { get; }
}

public class CustomImageSource : Microsoft.Maui.Controls.ImageSource, ICustomImageSource
{
    public static readonly BindableProperty FileProperty =
        BindableProperty.Create(
            nameof(File),
            typeof(string),
            typeof(FileImageSource),
            default(string),
            BindingMode.OneWay);

    /// <summary>
    /// Both a null and an empty File count as empty, and the service skips empty sources entirely.
    /// </summary>
    public override bool IsEmpty => string.IsNullOrEmpty(File);

    public string File
    {
        get => (string)GetValue(FileProperty);
        set => SetValue(FileProperty, value);
    }

    /// <summary>
    /// This source holds no pending load, so there is nothing to cancel and false is returned.
    /// </summary>
    public override Task<bool> Cancel() => Task.FromResult(false);

    public override string ToString() => $"File: {File}";

    protected override void OnPropertyChanged(string propertyName = null)
    {
        // Only a change to File raises OnSourceChanged, and other property changes pass straight
        // to the base class.
        if (propertyName == FileProperty.PropertyName)
            OnSourceChanged();

        base.OnPropertyChanged(propertyName);
    }
}
