/*
 * On Android, resolves a custom image source's file string to a drawable by looking it up as an
 * app drawable resource. An empty source, a missing context, or a rooted path to an existing file
 * skips the lookup. Those cases, and a name with no matching resource, give a null task result.
 */
using Android.Graphics.Drawables;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Platform;

namespace CustomerApp.Handlers.ImageSource;

public class CustomImageSourceService : ImageSourceService, IImageSourceService<ICustomImageSource>
{
    public override Task<IImageSourceServiceResult<Drawable>> GetDrawableAsync(Microsoft.Maui.IImageSource imageSource, Android.Content.Context context, CancellationToken cancellationToken = default)
    {
        // The cast throws if a source of another type reaches this service.
        var fileImageSource = (ICustomImageSource)imageSource;
        if (!fileImageSource.IsEmpty)
        {
            var file = fileImageSource.File;
            if (!Path.IsPathRooted(file) || !File.Exists(file))
            {
                // Without a context the id stays 0, and the method falls through to the null
                // result.
                var resourceId = context is not null ? ResourceManager.GetDrawableId(context, file) : 0;
                // Only a positive id counts as a found resource.
                if (resourceId > 0)
                {
                    var drawable = context?.GetDrawable(resourceId);
                    if (drawable is not null)
                    {
                        return Task.FromResult<IImageSourceServiceResult<Drawable>>(new ImageSourceServiceResult(drawable));
                    }
                }
            }
        }

        return Task.FromResult<IImageSourceServiceResult<Drawable>>(null);
    }
}
