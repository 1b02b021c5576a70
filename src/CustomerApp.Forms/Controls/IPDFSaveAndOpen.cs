/*
 * Declares one awaitable call that takes a file name, a content type, an in-memory stream and a
 * PDFOpenContext from Plugin.XamarinFormsSaveOpenPDFPackage.
 */
using Plugin.XamarinFormsSaveOpenPDFPackage;
using System.IO;
using System.Threading.Tasks;

namespace CustomerApp.Controls
{
    public interface IPDFSaveAndOpen
    {
        Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context);
    }
}
