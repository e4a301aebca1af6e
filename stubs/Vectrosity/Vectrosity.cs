// Stand-in for the Vectrosity line-drawing plug-in. CalibrateScreen imports its namespace and calls
// nothing in it; this marker only lets the import resolve.
namespace Vectrosity
{
    public static class VectrosityMarker
    {
    }
}
