// Stand-in for Prime31's lower-case plug-in namespace. Murty imports it and calls nothing in it;
// this marker only lets the import resolve.
namespace prime31
{
    public static class Prime31Marker
    {
    }
}
