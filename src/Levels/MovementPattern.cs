/*
 * Movement pattern ids; the two boss entries are pinned to 10 and 11.
 */
namespace Levels {
    public enum MovementPattern {
        Line,
        Boss_Shotgun = 10,
        Boss_Lasers = 11,
    }
}
