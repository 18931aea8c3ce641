/*
 * Holds a square 24-bit image as top-down rows of blue, green and red bytes. It can be loaded from
 * an uncompressed TGA, built from a raw buffer, or written back out as a TGA.
 */
using System;
using System.IO;

namespace PicturePuzzle
{
    public class Piece
    {
        public string OriginalFileName { get; private set; }
        public int Size { get; private set; }
        /// <summary>
        /// Row-major with three bytes per pixel and row 0 at the top. The length is Size*Size*3.
        /// </summary>
        internal byte[] bgr;

        public float Get(int x, int y, int channel)
        {
            // Example with Size 4: x 1, y 2, channel 0 reads index 2*12 + 3 = 27.
            return bgr[y * Size * 3 + x * 3 + channel];
        }

        private Piece() { }

        public static Piece LoadTGAUncompressedRGB24(string file)
        {
            var result = new Piece();
            result.OriginalFileName = Path.GetFileNameWithoutExtension(file);

            var data = File.ReadAllBytes(file);
            if (data.Length < 18 + 1)
                throw new Exception("TGA file is too small");
            // Image type 2 is uncompressed true-color. Byte 16 holds bits per pixel, and bits 4
            // and 5 of byte 17 give the pixel origin. Only a top-left origin (32) or a bottom-left
            // origin (0) is accepted.
            if (data[2] != 2)
                throw new Exception("Image is not in format BGR");
            if (data[16] != 24)
                throw new Exception("Image is not in 24 color depth");
            int attributes = data[17] & (32 + 16 );
            if (attributes != 32 && attributes != 0)
                throw new Exception("Image has weird rotation");


            // Width and height are little-endian 16-bit values, and the piece must be square.
            int size = result.Size = data[12] + (data[13] << 8);
            int height = data[14] + (data[15] << 8);    
            if (size != height)
                throw new Exception("Image is not quadratic");
            int offset = 18 + data[0];
            if (data.Length < size * height * 3 + offset)
                throw new Exception("TGA file is too small");
            result.bgr = new byte[size * height * 3];
            // Pixels are read right after the 18-byte header and the image ID field, so a colour
            // map is not skipped.
            Array.Copy(data, offset, result.bgr, 0, size * height * 3);

            // A bottom-left origin stores rows bottom up, so rows y and size-1-y are swapped. The
            // middle row of an odd size stays where it is.
            if (attributes == 0)
            {
                // flip vertically
                for (int y = 0; y < size / 2; y++)
                    for (int y2 = size - y - 1, c = 0; c < size * 3; c++)
                    {
                        var tmp = result.bgr[y2 * size * 3 + c];
                        result.bgr[y2 * size * 3 + c] = result.bgr[y * size * 3 + c];
                        result.bgr[y * size * 3 + c] = tmp;
    
                    }
            }
            return result;
        }

        public void WriteTGA(string file)
        {
            var output = new byte[18 + bgr.Length];
            output[2] = 2;
            output[12] = (byte)(Size & 0xFF);
            output[13] = (byte)(Size >> 8);
            output[14] = (byte)(Size & 0xFF);
            output[15] = (byte)(Size >> 8);
            output[16] = 24;
            // Descriptor 32 marks a top-left origin, matching the stored row order, so the loader
            // reads the file back without flipping.
            output[17] = 32;
            Array.Copy(bgr, 0, output, 18, bgr.Length);
            File.WriteAllBytes(file, output);
        }

        public static Piece LoadMemory(byte[] bgr)
        {
            // Size is the integer square root of the pixel count, so the buffer must hold a whole
            // square. The array is stored as given, and OriginalFileName stays null.
            int size = (int)Math.Sqrt(bgr.Length / 3);
            if (bgr.Length != size * size * 3)
                throw new Exception("Wrong size of rgb buffer");
            return new Piece { Size = size, bgr = bgr };
        }
    }

}
