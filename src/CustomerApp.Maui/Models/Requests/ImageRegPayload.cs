/*
 * Carries optional image data for a registration lookup request.
 */
using CustomerApp.Enums;

namespace CustomerApp.Models.Requests
{
    public class ImageRegPayload
    {
        public string? ImageData { get; set; }
    }
}
