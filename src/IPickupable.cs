/// <summary>
/// Declares a contract with one parameterless Pickup method.
/// </summary>
public interface IPickupable
{
    void Pickup();
}
