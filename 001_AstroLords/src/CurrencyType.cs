/// <summary>
/// What a price is paid in; the server names it by the member's name ("currency": "DEUTERIUM").
/// </summary>
public enum CurrencyType
{
    NONE,
    DEUTERIUM,
    TRITIUM,
    CREDITS
}
