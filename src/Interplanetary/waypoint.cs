using Microsoft.Xna.Framework;

namespace Interplanetary
{
    public class waypoint
    {
        public Vector2 position;
        public Color color;
        public float lifeTime = maxAge;

        /// <summary>
        /// The starting lifeTime, so the fade alpha in fadeTrajectory starts at 255.
        /// </summary>
        public static int maxAge = 5;
    }
}
