using Microsoft.Xna.Framework;

namespace Interplanetary
{
    public class waypoint
    {
        public Vector2 position;
        public Color color;
        public float lifeTime = 5;

        /// <summary>
        /// maxAge must match the starting lifeTime, or the fade alpha in fadeTrajectory will not
        /// start at 255.
        /// </summary>
        public static int maxAge = 5;
    }
}
