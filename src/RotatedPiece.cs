/*
 * Presents a piece turned by a multiple of a quarter turn without copying pixels, by mapping each
 * requested coordinate back to the stored image.
 */
namespace PicturePuzzle
{
    /// <summary>
    /// Also used as a direction by the cost function and solver: North is above, East right, South
    /// below, West left.
    /// </summary>
    public enum Rotation
    {
        North = 0, // +0 degrees
        East = 1, // 90 degrees
        South = 2, // 180 degrees
        West = 3 // 270 degrees
    }

    public class RotatedPiece
    {
        readonly Piece piece;
        public readonly Rotation Rotation;
        public int Size => piece.Size;
        public string OriginalFileName => piece.OriginalFileName;

        public RotatedPiece(Piece piece, Rotation rotation)
        {
            this.piece = piece;
            this.Rotation = rotation;
        }

        public float Get(int x, int y, int channel)
        {
            // With Size 3, East maps view pixel (0,0) to stored (0,2), so the stored bottom-left
            // corner appears at the top-left. West maps it to stored (2,0).
            switch(Rotation)
            {
                case Rotation.East:
                    return piece.Get(y, piece.Size - x - 1, channel);
                case Rotation.West:
                    return piece.Get(piece.Size - y - 1, x, channel);
                case Rotation.South:
                    return piece.Get(piece.Size - x - 1, piece.Size - y - 1, channel);
                case Rotation.North:
                default:
                    return piece.Get(x, y, channel);
            }
        }
    }

}
