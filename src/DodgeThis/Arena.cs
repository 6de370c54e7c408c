using Microsoft.Xna.Framework;
using BallsEngine.GameObjects3D;

namespace DodgeThis
{
    /// <summary>
    /// The venue around the court, built from Options.Venue ("arena", "school" or "space").
    /// </summary>
    public class Arena : Object3D
    {
        public string CourtName { get; private set; }

        public Arena(string venue) : base(venue, Vector3.Zero)
        {
            CourtName = venue + "court";
        }
    }
}
