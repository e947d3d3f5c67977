public class ArmoryScene
{
    public void Play()
    {
    }
}
