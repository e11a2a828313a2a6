/*
 * Battle phases with explicit numbers; the default value zero matches no member.
 */
namespace Arena {
    public enum BattleState {
        Unknown = -1,
        Waiting = 1,
        Started = 2,
        Finished = 3,
        Prestarted = 4
    }
}
