// Stands in for the SmartFoxServer client API's UUID type, named by an alias in the game and otherwise unused.
namespace it.gotoandplay.smartfoxserver.data
{
    public class UUID
    {
    }
}
