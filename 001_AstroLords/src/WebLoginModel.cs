/*
 * Reads web login fields from command data: client id, login and language strings, and a numeric
 * user id that is 0 when the key is absent. A null or empty language falls back to the client's
 * current language.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;

public class WebLoginModel
{
    public string ClientId { get; private set; }
    public string Login { get; private set; }
    public string ChoiceLanguage { get; private set; }
    public int UserId { get; private set; }

    public WebLoginModel(CommandData data)
    {
        ClientId = data.GetString("clientId");
        Login = data.GetString("login");
        ChoiceLanguage = data.GetString("lng");

        if (data.ContainsKey("id"))
        {
            UserId = data.GetInt("id");
        }
        else
        {
            UserId = 0;
        }

        if (string.IsNullOrEmpty(ChoiceLanguage))
        {
            ChoiceLanguage = AppGlobalVariables.ClientLanguage;
        }
    }
}
