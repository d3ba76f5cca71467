/// <summary>
/// The device's native features. Push notification registration is not here: it only records
/// that registration was asked.
/// </summary>
public class NativeFeaturesManager
{
    public static NativeFeaturesManager Instance { get; } = new NativeFeaturesManager();

    public bool RegistrationAsked { get; private set; }

    public void RegisterForNotifications()
    {
        RegistrationAsked = true;
    }
}
