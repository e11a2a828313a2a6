/*
 * The player's role as the server sends it in "clientRole" (an int) and as configs name it. Roles
 * are ordered: the game compares them to open debug and staff features from a given role up.
 */
public enum ClientRoleType
{
    GAMER = 0,
    cmNotPayingPlayer = 1,
    GAME_MASTER = 2,
    dev2 = 3
}
