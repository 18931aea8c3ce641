/*
 * Arranges the pieces into a placed, rotated layout using a cost function.
 */
namespace PicturePuzzle
{
    public interface ISolver
    {
        RotatedPiece[] Solve(Piece[] pieces, ICostFunction cost);
    }
}
