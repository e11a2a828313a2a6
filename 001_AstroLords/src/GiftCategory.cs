/// <summary>The kind of a gift one player sends another; sent by its name ("category": "FRIEND").</summary>
public enum GiftCategory
{
    FRIEND,
    ENEMY,
    HOLIDAY
}
