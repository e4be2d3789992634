// Stand-in for iTextSharp 5's Barcode128, which is not served here: only the members that the
// program calls, drawing the Code 128 with ZXing.Net's writer.
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace iTextSharp.text.pdf
{
    public class Barcode128
    {
        public string Code { get; set; }

        public Image CreateDrawingImage(Color foreground, Color background)
        {
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Height = 50, PureBarcode = true },
                Renderer = new BitmapRenderer { Foreground = foreground, Background = background }
            };
            return writer.Write(Code);
        }
    }
}
