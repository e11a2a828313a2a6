namespace Assets.Scripts.Accounts
{
    /// <summary>
    /// The player's account as the global context serves it.
    /// </summary>
    public interface IAccountManager
    {
    }
}
