// Stand-in for Prime31's error type and HTTP verbs, as the Facebook stand-in (FacebookAndroid.cs)
// reports errors and takes graph request methods. Plain data.
namespace Prime31
{
    public class P31Error
    {
        public string message;

        public P31Error(string message)
        {
            this.message = message;
        }

        public override string ToString() { return message; }
    }

    public enum HTTPVerb
    {
        GET,
        POST
    }
}
