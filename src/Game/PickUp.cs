/*
 * Kinds of pickup, with None as the default zero value.
 */
namespace Game {
    public enum PickUp {
        None,
        Laser,
        Shockwave,
        AttackUp,
        ShieldUp,
        HealthUp
    }
}
