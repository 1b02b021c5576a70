// Stand-in for Plugin.XamarinFormsSaveOpenPDFPackage: the PDF is saved under the phone's data folder and its opening logged.
using System.IO;
using System.Threading.Tasks;
using CustomerApp.Stubs;

namespace Plugin.XamarinFormsSaveOpenPDFPackage
{
    public enum PDFOpenContext { InApp }

    public class CrossXamarinFormsSaveOpenPDFPackage
    {
        public static CrossXamarinFormsSaveOpenPDFPackage Current { get; } = new CrossXamarinFormsSaveOpenPDFPackage();

        public async Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context)
        {
            var path = Path.Combine(Phone.Folder, "Documents", Path.GetFileName(fileName));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            await File.WriteAllBytesAsync(path, stream.ToArray());
            Phone.Do($"open {contentType}: {path}");
        }
    }
}
