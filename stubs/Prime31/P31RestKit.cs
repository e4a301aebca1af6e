// Stand-in for Prime31's REST kit. The framework imports its namespace and calls nothing in it;
// this marker only lets the imports resolve.
namespace P31RestKit
{
    public static class RestKit
    {
    }
}
