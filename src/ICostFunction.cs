/*
 * Scores how well p2 fits when placed on the given side of p1.
 */
namespace PicturePuzzle
{
    public interface ICostFunction
    {
        float Calculate(RotatedPiece p1, RotatedPiece p2, Rotation side);
    }
}
