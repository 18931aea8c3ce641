/*
 * Builds a 3x3 layout for every choice of center piece and keeps the cheapest one. Around the
 * unrotated center, edge cells are filled greedily, then corners against their two placed
 * neighbours. Chosen pieces leave a shared working list, so each piece is used once per layout.
 * Solve passes its best total so far so a center can be abandoned early.
 */
using PicturePuzzle;
using System.Collections.Generic;

namespace PicturePuzzle
{
    public class CenterToSideToCornerSolver : ISolver
    {
        /// <summary>
        /// Returns null when the pruning abandons every center. On equal totals the earlier center
        /// index is kept, because only a strictly lower cost replaces the best.
        /// </summary>
        public RotatedPiece[] Solve(Piece[] pieces, ICostFunction costFunction)
        {
            float bestCost = float.MaxValue;
            RotatedPiece[] best = null;
            for (int centerIndex = 0; centerIndex < pieces.Length; centerIndex++)
            {
                float cost;
                var solution = CalculateForCenter(pieces, centerIndex, costFunction, out cost, bestCost);
                if (solution == null)
                    continue;
                if (cost >= bestCost)
                    continue;
                bestCost = cost;
                best = solution;
            }
            return best;
        }
        

        /// <summary>
        /// Grid cells are numbered row by row from 0 to 8, with 4 in the middle. Exactly nine
        /// pieces are expected. When null is returned, totalCost holds only the partial sum that
        /// reached stopAtCost.
        /// </summary>
        RotatedPiece[] CalculateForCenter(Piece[] pieces, int centerIndex, ICostFunction costFunction, out float totalCost, float stopAtCost = float.MaxValue)
        {
            var result = new RotatedPiece[9];
            var list = new List<Piece>(8);
            for (int i = 0; i < 9; i++)
                if (i != centerIndex)
                    list.Add(pieces[i]);

            var center = result[4] = new RotatedPiece(pieces[centerIndex], Rotation.North);
            totalCost = 0;

            // Find all sides
            var sideIndices = new[] { 1, 5, 7, 3 };
            for (int i = 0; i < 4; i++)
            {
                // Side i goes in direction (Rotation)i from the center: cell 1 North, cell 5 East,
                // cell 7 South, cell 3 West.
                totalCost += FindBestSideAndRemove(list, costFunction, out result[sideIndices[i]], center, (Rotation)i);
                if (totalCost >= stopAtCost)
                    return null;
            }

            // Find all corners
            var cornerIndices = new[] { 0, 2, 8, 6 };
            for (int i = 0; i < 4; i++)
            {
                // For corner 0 (i = 0), cell 1 lies East of it and cell 3 lies South of it. The
                // modular arithmetic turns that pattern for corners 2, 8 and 6. Corner costs are
                // not checked against stopAtCost.
                var pieceToFit1 = result[sideIndices[i]];
                var side1 = (Rotation)((i + 1) % 4);
                var pieceToFit2 = result[sideIndices[(i + 3) % 4]];
                var side2 = (Rotation)((i + 2) % 4);
                totalCost += FindBestCornerAndRemove(list, costFunction,
                    out result[cornerIndices[i]], pieceToFit1, side1, pieceToFit2, side2);
            }

            return result;
        }

        /// <summary>
        /// Tries every remaining piece in all four rotations, scoring it as the neighbour placed on
        /// the given side of pieceToFit. The first strictly cheapest candidate wins ties. The list
        /// must be non-empty, and the winner is removed from it.
        /// </summary>
        internal float FindBestSideAndRemove(List<Piece> list, ICostFunction costFunction, out RotatedPiece best, RotatedPiece pieceToFit, Rotation side)
        {
            var bestCost = float.MaxValue;
            best = null;
            int bestIndex = -1;
            for (int i = 0; i < list.Count; i++)
            {
                for (int rot = 0; rot < 4; rot++)
                {
                    RotatedPiece next = new RotatedPiece(list[i], (Rotation)rot);
                    var cost = costFunction.Calculate(pieceToFit, next, side);
                    if (cost < bestCost)
                    {
                        bestCost = cost;
                        bestIndex = i;
                        best = next;
                    }
                }
            }
            list.RemoveAt(bestIndex);
            return bestCost;
        }

        internal float FindBestCornerAndRemove(List<Piece> list, ICostFunction costFunction, out RotatedPiece best, RotatedPiece pieceToFit1, Rotation side1, RotatedPiece pieceToFit2, Rotation side2)
        {
            var bestCost = float.MaxValue;
            best = null;
            int bestIndex = -1;
            for (int i = 0; i < list.Count; i++)
            {
                for (int rot = 0; rot < 4; rot++)
                {
                    RotatedPiece next = new RotatedPiece(list[i], (Rotation)rot);
                    // If one edge already costs at least bestCost, the second edge is skipped.
                    // This cannot change the pick while costs are non-negative, as MeanErrorCost's
                    // sums of squares are.
                    var cost = costFunction.Calculate(next, pieceToFit1, side1);
                    if (cost >= bestCost)
                        continue;
                    cost += costFunction.Calculate(next, pieceToFit2, side2);
                    if (cost < bestCost)
                    {
                        bestCost = cost;
                        bestIndex = i;
                        best = next;
                    }
                }
            }
            list.RemoveAt(bestIndex);
            return bestCost;
        }
    }

}
