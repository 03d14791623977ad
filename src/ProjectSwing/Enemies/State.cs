/*
 * Lists the states an enemy can be in, from Idle to HitByPlayer.
 */
namespace ProjectSwing.Enemies
{
    public enum State
    {
        Idle,
        Pursuing,
        Aiming,
        Shooting,
        Exploding,
        Hidden,
        FlyingAway,
        HitByPlayer
    }
}
