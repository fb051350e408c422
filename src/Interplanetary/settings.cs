/*
 * Global tuning values that the game code reads directly: screen size, logo and camera scale,
 * planet count, colours, match defaults and volumes. They are mutable statics, so a change takes
 * effect for every later reader.
 */
using Microsoft.Xna.Framework;

namespace Interplanetary
{
    public static class settings
    {
        public static int screenWidth = 1280; //1280
        public static int screenHeight = 720;
        public static float logoScale = .4f;
        public static int planetAmount = 8; //usually 8
        public static int defaultDensity = 5;

        /// <summary>
        /// The aiming code divides by this, so one screen pixel is about 6.06 world units.
        /// </summary>
        public static float cameraScale = .165f;

        public static Color orange = new Color(254, 191, 0);
        public static Color blue = new Color(0, 197, 254);
        public static Color targetingColor = Color.Lime;
        public static Color trajectoryColor = Color.Red;

        // --- Match Settings ---
        public static int defaultAmmo = 0; // usually 0
        public static int defaultPopulation = 10; // usually 10
        
        // Used to store temporary values for menu.
        public static int tempPopulationPlayer1 = 10;
        public static int tempPopulationPlayer2 = 10;
        public static int tempAmmoPlayer1 = 0;
        public static int tempAmmoPlayer2 = 0;

        // --- Sound and Music --
        public static float musicVolume = 1f; // default 1f.
        public static float soundVolume = 1f; // default 1f.

    }
}
