// Stand-in for ZXing.Net's engine flavour (ZXing.BarcodeWriter returning Color32[]), which NuGet does not
// serve; the encoding is ZXing.Net's own. Not the makers' code.
using ZXing.Common;
using ZXing.Rendering;
using UnityEngine;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }

        // Black modules on white, rows laid out bottom-up as a texture's pixels are, so the code shows upright.
        private class Color32Renderer : IBarcodeRenderer<Color32[]>
        {
            public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
            {
                return Render(matrix, format, content, null);
            }

            public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
            {
                var pixels = new Color32[matrix.Width * matrix.Height];
                for (int y = 0; y < matrix.Height; y++)
                {
                    for (int x = 0; x < matrix.Width; x++)
                    {
                        byte c = matrix[x, y] ? (byte)0 : (byte)255;
                        pixels[(matrix.Height - 1 - y) * matrix.Width + x] = new Color32(c, c, c, 255);
                    }
                }
                return pixels;
            }
        }
    }
}
