// Stands in for the Facebook SDK's bundled JSON helper (Facebook.MiniJSON); the game imports its namespace and calls nothing in it.
namespace Facebook.MiniJSON
{
    public static class Json
    {
    }
}
