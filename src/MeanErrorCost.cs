/*
 * Scores an edge match as the sum of squared channel differences between the touching border rows
 * or columns of two equal-sized pieces, and counts every call.
 */
using PicturePuzzle;
using System;

namespace PicturePuzzle
{
    public class MeanErrorCost : ICostFunction
    {
        /// <summary>
        /// Incremented on each Calculate call and never reset here.
        /// </summary>
        public int CallsSoFar;

        public float Calculate(RotatedPiece p1, RotatedPiece p2, Rotation side)
        {
            CallsSoFar++;
            var n = p1.Size;
            if (n != p2.Size)
                throw new Exception("Pieces are of different size");
            float error = 0;
            for (int i = 0; i < n; i++)
            {
                for (int c = 0; c < 3; c++)
                {
                    float difference;
                    // For East, p1's right column meets p2's left column. The other cases pair the
                    // matching opposite edges, so North compares p1's top row with p2's bottom
                    // row.
                    switch (side)
                    {
                        case Rotation.East:
                            difference = p1.Get(n - 1, i, c) - p2.Get(0, i, c);
                            break;
                        case Rotation.South:
                            difference = p1.Get(i, n - 1, c) - p2.Get(i, 0, c);
                            break;
                        case Rotation.West:
                            difference = p1.Get(0, i, c) - p2.Get(n - 1, i, c);
                            break;
                        case Rotation.North:
                        default:
                            difference = p1.Get(i, 0, c) - p2.Get(i, n - 1, c);
                            break;
                    }
                    error += difference * difference;
                }
            }
            return error;
        }
    }

}
