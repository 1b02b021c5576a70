// Stand-in for ZXing.Net.Mobile.Forms: a barcode image whose bars are encoded by ZXing.Net (nothing is drawn).
using ZXing.Common;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        BarcodeFormat barcodeFormat = BarcodeFormat.QR_CODE;
        EncodingOptions barcodeOptions = new EncodingOptions();
        string barcodeValue;

        public BarcodeFormat BarcodeFormat { get => barcodeFormat; set { barcodeFormat = value; Encode(); } }

        public EncodingOptions BarcodeOptions { get => barcodeOptions; set { barcodeOptions = value; Encode(); } }

        public string BarcodeValue { get => barcodeValue; set { barcodeValue = value; Encode(); } }
        public BitMatrix Barcode { get; private set; }

        void Encode() => Barcode = barcodeValue == null ? null : new BarcodeWriterGeneric { Format = barcodeFormat, Options = barcodeOptions }.Encode(barcodeValue);
    }
}

namespace ZXing.Mobile { class Imported { } }
