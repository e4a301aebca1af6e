// Stand-in for the Game Center plug-in. Alert imports its namespace and calls nothing in it; this
// marker only lets the import resolve.
namespace GameCenterPlugin
{
    public static class GameCenterMarker
    {
    }
}
