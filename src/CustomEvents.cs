/// <summary>
/// Groups two shared delegate types: a plain callback and a shot-result callback.
/// </summary>
public class CustomEvents
{
    public delegate void ShotResultDelegate(bool result);
    public delegate void VoidDelegate();
}
