using System.Threading.Tasks;

namespace CustomerApp.Plugins
{
    /// <summary>
    /// Each platform supplies its own picker, and the result comes back as FileData.
    /// </summary>
    public interface IFilePickerCustom
    {
        /// <summary>
        /// Invokes a file picking action in platform specific capacity.
        /// </summary>
        /// <param name="allowedTypes">Optional parameter that specifies allowed MIME types to be selected.</param>
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}
