/// <summary>
/// The note speed multiplier of a play. Only what the gameplay renderer reads is here: the current
/// speed (1 until set) and fixing it, as the tutorial does.
/// </summary>
public class SpeedMultiplierController
{
    public float Speed { get; private set; } = 1f;

    public void FixSpeed(float speed)
    {
        Speed = speed;
    }
}
