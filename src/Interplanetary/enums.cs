/// <summary>
/// Named integer codes for states, text corners, building kinds and body roles; planetType decides
/// cannon creation, orbiting and corona drawing.
/// </summary>
enum state
{
    solarSystem = 0,
    gameplayDemo = 1
}

namespace Interplanetary
{
    public enum TextPosition
    {
        Top_Left = 0,
        Top_Right = 1
    }

    public enum buildingType
    {
        railgun = 0,
        laser = 1,
        missileSite = 2,
        powerplant = 3
    }

    public enum planetType
    {
        player1 = 0,
        player2 = 1,
        planet = 2,
        moon = 3,
        sun = 4
    }
}
