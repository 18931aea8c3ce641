/*
 * Loads pieces 0.tga to 8.tga from a directory, solves their arrangement and reports each placed
 * piece's rotation and name. Main writes the assembled picture as one square TGA, named by the
 * second argument or result.tga.
 */
using PicturePuzzle;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PicturePuzzle
{
    public class PicturePuzzle
    {
        static void Main(string[] args)
        {
            string dirName = args.Length >= 1 ? args[0] : ".";
            string outputFile = args.Length > 1 ? args[1] : "result.tga";

            var app = new PicturePuzzle();
            byte[] output;
            Console.WriteLine(app.Run(dirName, out output));
            if (output != null)
            Piece.LoadMemory(output).WriteTGA(outputFile);
        }

        ISolver solver = new CenterToSideToCornerSolver();
        ICostFunction cost = new MeanErrorCost();

        public string Run(string inputDirectory, out byte[] outputTgaBGR)
        {
            var pieces = new Piece[9];
            for (int i = 0; i < 9; i++)
            {
                try
                {
                    pieces[i] = Piece.LoadTGAUncompressedRGB24(Path.Combine(inputDirectory, i + ".tga"));
                }
                catch (Exception exc)
                {
                    // The error is reported and then rethrown, so one unreadable piece ends the
                    // run.
                    Console.Write("Error reading " + i + ".tga: ");
                    Console.WriteLine(exc.Message);
                    throw;
                }
            }
            var solution = solver.Solve(pieces, cost);
            if (solution != null)
            {
                int size = solution[0].Size;
                int bytesPerPiece = size * size * 3;
                // The output is a square image three pieces wide and three high, which Main turns
                // back into a Piece through LoadMemory.
                outputTgaBGR = new byte[bytesPerPiece * 9];
                for (int p = 0; p < 9; p++)
                {
                    for (int y = 0; y < size; y++)
                    {
                        for (int x = 0; x < size; x++)
                        {
                            for (int c = 0; c < 3; c++)
                            {
                                var outputX = size * (p % 3) + x;
                                var outputY = size * (p / 3) + y;
                                // Row-major index into the image, which is 3*size pixels wide.
                                // With size 10, pixel (0,0) of piece 4 lands at x 10, y 10, which
                                // gives index 10 + 10*30 = 310 and byte 930.
                                var outputIdx = outputX + (outputY * 3) * size;
                                outputTgaBGR[outputIdx * 3 + c] = (byte)solution[p].Get(x, y, c);
                            }
                        }
                    }
                }
            }
            else
                outputTgaBGR = null;

            var sb = new StringBuilder();
            foreach (var s in solution)
            {
                // Each entry is the rotation digit (0 North to 3 West) followed directly by the
                // file name, in grid order and separated by spaces.
                sb.Append((int)s.Rotation);
                sb.Append(s.OriginalFileName);
                sb.Append(" ");
            }

            return sb.ToString();
        }
    }

}
