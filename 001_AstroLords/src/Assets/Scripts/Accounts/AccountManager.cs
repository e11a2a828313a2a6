namespace Assets.Scripts.Accounts
{
    /// <summary>
    /// The account service registered in the game's global context.
    /// </summary>
    public class AccountManager : IAccountManager
    {
    }
}
