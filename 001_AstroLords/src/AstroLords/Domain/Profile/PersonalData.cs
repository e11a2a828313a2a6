using Astrolords.Datatypes;

namespace AstroLords.Domain.Profile
{
    /// <summary>
    /// The logged-in player's own account data: {"name", "email"}, under the reply's "data" when
    /// there is one.
    /// </summary>
    public class PersonalData
    {
        public string name;
        public string email;

        public PersonalData()
        {
        }

        public PersonalData(CommandData data)
        {
            CommandData personal = data.GetCommandDataOrNull("data") ?? data;
            name = personal.GetString("name", string.Empty).ToUpper();
            email = personal.GetString("email", string.Empty);
        }
    }
}
