/*
 * Builds a 48-pixel-square BGR picture, cuts it into nine 16-pixel tiles, shuffles and turns them,
 * and writes each tile as an uncompressed 24-bit TGA file. The tests then check that
 * PicturePuzzle.Run restores the tile order, the turns and the exact pixels. They also check that
 * a Piece written to disk reads back unchanged, that a missing tile is reported before the run
 * throws, and that unsupported TGA headers are refused with specific messages. Each test instance
 * owns a fresh temporary folder, which Dispose deletes with everything in it.
 */
using PicturePuzzle;
using System;
using System.IO;
using Xunit;

namespace PicturePuzzleTests
{
    public class PicturePuzzleTests : IDisposable
    {
        const int TileSize = 16;
        /// <summary>
        /// 3 × 16 = 48, so the picture is 48 × 48 pixels.
        /// </summary>
        const int PictureSize = 3 * TileSize;
        // File j holds the tile of cell Cells[j], turned Turns[j] quarter turns clockwise; the
        // centre tile (cell 4) stays unturned.
        static readonly int[] Cells = { 7, 2, 5, 0, 8, 4, 1, 6, 3 };
        static readonly int[] Turns = { 1, 0, 3, 2, 1, 0, 3, 0, 2 };

        /// <summary>
        /// xUnit creates a new instance for each test, so no two tests share this folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("picturepuzzle-").FullName;

        public void Dispose() => Directory.Delete(folder, true);

        // Smooth but varied colours, so that each border fits only its true neighbour.
        static byte[] MakePicture()
        {
            // 48 × 48 × 3 = 6912 bytes, stored row by row with three channel bytes per pixel.
            var bgr = new byte[PictureSize * PictureSize * 3];
            for (int y = 0; y < PictureSize; y++)
                for (int x = 0; x < PictureSize; x++)
                {
                    int i = (y * PictureSize + x) * 3;
                    bgr[i] = (byte)(128 + 120 * Math.Sin(x * 0.11 + y * 0.07));
                    // The largest value is 47·3 + 47·2 = 235, so this channel never wraps past
                    // 255.
                    bgr[i + 1] = (byte)(x * 3 + y * 2);
                    bgr[i + 2] = (byte)(128 + 120 * Math.Cos(y * 0.13 - x * 0.05));
                }
            return bgr;
        }

        static byte[] CutTile(byte[] picture, int cell)
        {
            var tile = new byte[TileSize * TileSize * 3];
            for (int y = 0; y < TileSize; y++)
                Array.Copy(picture, ((cell / 3 * TileSize + y) * PictureSize + cell % 3 * TileSize) * 3,
                    tile, y * TileSize * 3, TileSize * 3);
            return tile;
        }

        static byte[] TurnClockwise(byte[] tile)
        {
            var turned = new byte[tile.Length];
            for (int y = 0; y < TileSize; y++)
                for (int x = 0; x < TileSize; x++)
                    Array.Copy(tile, ((TileSize - 1 - x) * TileSize + y) * 3, turned, (y * TileSize + x) * 3, 3);
            return turned;
        }

        static byte[] Header(byte imageType, byte bits, int width, int height, byte descriptor, int pixelBytes)
        {
            // Builds the 18-byte TGA header followed by zeroed pixel space. Only the low byte of
            // width and height is written, so sizes must stay below 256.
            var data = new byte[18 + pixelBytes];
            data[2] = imageType;
            data[12] = (byte)width;
            data[14] = (byte)height;
            data[16] = bits;
            // Descriptor 32 sets the top-left-origin bit; 0 means the rows are stored bottom up.
            data[17] = descriptor;
            return data;
        }

        // Writes the shuffled, turned tiles; odd files with bottom-left origin (rows stored bottom up).
        string WriteTiles(byte[] picture)
        {
            var expected = new string[9];
            for (int j = 0; j < 9; j++)
            {
                var tile = CutTile(picture, Cells[j]);
                for (int t = 0; t < Turns[j]; t++)
                    tile = TurnClockwise(tile);
                bool bottomLeft = j % 2 == 1;
                var data = Header(2, 24, TileSize, TileSize, (byte)(bottomLeft ? 0 : 32), tile.Length);
                for (int y = 0; y < TileSize; y++)
                    Array.Copy(tile, (bottomLeft ? TileSize - 1 - y : y) * TileSize * 3, data, 18 + y * TileSize * 3, TileSize * 3);
                File.WriteAllBytes(Path.Combine(folder, j + ".tga"), data);
                // Each cell expects the quarter turns that undo the shuffle, then the file index,
                // then a space. File 0 holds cell 7 turned once, so expected[7] is "30 ".
                expected[Cells[j]] = (4 - Turns[j]) % 4 + j.ToString() + " ";
            }
            return string.Concat(expected);
        }

        [Fact]
        public void Run_RestoresShuffledTurnedTiles()
        {
            var picture = MakePicture();
            var expected = WriteTiles(picture);

            var line = new PicturePuzzle.PicturePuzzle().Run(folder, out var bgr);

            Assert.Equal(expected, line);
            Assert.Equal(picture, bgr);
        }

        [Fact]
        public void WrittenResult_ReadsBackAsSamePixels()
        {
            var picture = MakePicture();
            var file = Path.Combine(folder, "result.tga");

            Piece.LoadMemory(picture).WriteTGA(file);
            var loaded = Piece.LoadTGAUncompressedRGB24(file);

            Assert.Equal(PictureSize, loaded.Size);
            for (int y = 0; y < PictureSize; y++)
                for (int x = 0; x < PictureSize; x++)
                    for (int c = 0; c < 3; c++)
                        Assert.Equal(picture[(y * PictureSize + x) * 3 + c], loaded.Get(x, y, c));
        }

        [Fact]
        public void Run_MissingTile_ReportsItAndThrows()
        {
            WriteTiles(MakePicture());
            // File 5 holds the unturned centre cell.
            File.Delete(Path.Combine(folder, "5.tga"));
            var console = Console.Out;
            var output = new StringWriter();
            // Console output is captured so the error message can be checked. The finally block
            // restores the original writer even if the assertion fails.
            Console.SetOut(output);
            try
            {
                Assert.ThrowsAny<Exception>(() => new PicturePuzzle.PicturePuzzle().Run(folder, out _));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.StartsWith("Error reading 5.tga:", output.ToString());
        }

        [Theory]
        [InlineData(2, 24, 4, 4, 32, 47, "TGA file is too small")]
        [InlineData(10, 24, 4, 4, 32, 48, "Image is not in format BGR")]
        [InlineData(2, 32, 4, 4, 32, 64, "Image is not in 24 color depth")]
        [InlineData(2, 24, 4, 3, 32, 48, "Image is not quadratic")]
        [InlineData(2, 24, 4, 4, 48, 48, "Image has weird rotation")]
        public void LoadTGA_RefusesUnsupportedHeaders(byte imageType, byte bits, int width, int height, byte descriptor, int pixelBytes, string message)
        {
            var file = Path.Combine(folder, "bad.tga");
            File.WriteAllBytes(file, Header(imageType, bits, width, height, descriptor, pixelBytes));

            var exc = Assert.ThrowsAny<Exception>(() => Piece.LoadTGAUncompressedRGB24(file));
            Assert.Equal(message, exc.Message);
        }
    }
}
