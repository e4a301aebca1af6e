/*
 * Gathers shared game constants: physics layer numbers, music and screen-fade timings, the virtual
 * 320 by 480 screen size, tag and collision-type strings, and integer flag codes. It also has two
 * functions that map color codes to names and back.
 */
using UnityEngine;

public class Constants {
    // Layers (0 - 7 are reserved for unity)
    public const int LayerDefault = 0;
    /// <summary>
    /// These numbers have to match the layers set up in the Unity project. Each must stay below 32,
    /// because Unity layer masks are 32-bit.
    /// </summary>
    public const int LayerSideWalls = 8;
    public const int LayerVessel = 9;
    public const int LayerBullets = 10;
    public const int LayerImpenetratableWall = 16;
    public const int LayerBoostShot = 13;
    public const int LayerAbyss = 15;
    public const int ColliderHeight = 256;

    // music constants
    public const float MusicFadeTime = 0.75f * 2;
    /// <summary>
    /// MusicFadeTime above is worked out at compile time as 0.75 * 2 = 1.5 seconds.
    /// </summary>
    public const float MusicVolume = 0.6f;

    // screen constants
    public const float ScreenFadeInTime = 0.5f;
    public const float ScreenFadeOutTime = 0.5f;

    public const int VirtualScreenHeight = 480;
    /// <summary>
    /// The half values are kept in step by hand: 480 / 2 = 240 and 320 / 2 = 160. Changing a full
    /// size means changing its half as well.
    /// </summary>
    public const int VirtualScreenHeightHalf = 240;
    public const int VirtualScreenWidth = 320;
    public const int VirtualScreenWidthHalf = 160;

    // level display constants
    public const int VisibleLevelCount = 20;

    // PI
    public const float PI = 3.14159265f;
    /// <summary>
    /// At TargetFPS one frame lasts 1 / 30, about 0.033 seconds.
    /// </summary>
    public const float TargetFPS = 30f;
    public const float LayerDistance = 5f;

    // tag constants
    public const string TagPlayer = "Player";
    /// <summary>
    /// Unity compares tags as exact, case-sensitive strings, so each of these must match a tag
    /// defined in the project.
    /// </summary>
    public const string TagAbyss = "Abyss";
    public const string TagBullet = "Bullet";
    public const string TagPuck = "Puck";
    public const string TagElectroPuck = "ElectroPuck";
    public const string TagTurret = "Turret";
    public const string TagCanBeBorded = "CanBeBorded";

    // collision this variable constants
    public const string CollisionTypeAbyss = "abysscollision";
    public const string CollisionTypeBox = "boxcollision";
    public const string CollisionTypeCircle = "circlecollision";
    public const string CollisionTypeRedEnergy = "redenergysourcecollision";
    public const string CollisionTypeGreenEnergy = "greenenergysourcecollision";
    public const string CollisionTypeBlueEnergy = "blueenergysourcecollision";    
    public const string CollisionTypeDeath = "deathcollision";

    // flag constants
    public const int FLAG_CAMERA_SHAKE = 100;
    /// <summary>
    /// Flags are only told apart by number. Codes 100 to 111 form one run and 95 to 99 another, so
    /// a new flag must not reuse any of them.
    /// </summary>
    public const int FLAG_CAMERA_SHAKE_BIG = 101;
    public const int FLAG_SCREEN_WHITEOUT = 102;
    public const int FLAG_SCREEN_WHITEOUT_LONG = 103;
    public const int FLAG_TEMPLE_EFFECT_START = 104;
    public const int FLAG_TEMPLE_EFFECT_DONE = 105;
    public const int FLAG_TEMPLE_EFFECT_NOTIFY = 106;
    public const int FLAG_STARFIGHTER_DAMAGE_ALL_ENEMIES = 107;
    public const int FLAG_STARFIGHTER_CAMERA_SLOWDOWN = 108;
    public const int FLAG_SCREEN_FADETOBLACK = 109;
    public const int FLAG_RESET_PLATFORMS = 110;
    public const int FLAG_START_CTHULHU = 111;

    public const int FLAG_END_CTHULHU = 99;
    public const int FLAG_DONT_RENDER_HUD = 98;
    public const int FLAG_END_SLOTTED_IN = 97;
    public const int FLAG_END_MUSIC = 96;
    public const int FLAG_END_GAME = 95;

    /// <summary>
    /// Maps 1, 2 and 3 to red, blue and green. Any other code, including 0, gives nocolor.
    /// </summary>
    public static string GetColorString(int color) {
        switch(color) {
            case 1 : return "red"; 
            case 2 : return "blue";
            case 3 : return "green";
            default : return "nocolor";
        }    
    }
    
    /// <summary>
    /// This is the inverse of GetColorString. Matching is case-sensitive, so "Red", "nocolor" and
    /// null all fall to default and give 0, which GetColorString turns back into nocolor.
    /// </summary>
    public static int GetColorInt(string color) {
        switch(color) {
            case "red" : return 1; 
            case "blue" : return 2;
            case "green" : return 3;
            default : return 0;
        }    
    }    
}
