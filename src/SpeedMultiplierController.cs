using System;

/// <summary>
/// The note speed multiplier: steps through a set of speeds, can be fixed to one speed (the
/// arrows then do nothing) and tells its listeners (old speed, new speed, isFixed) of every
/// change. Apply writes the speed in effect to TheGame; with applyOnChange every change is
/// written at once. The gameplay renderer reads Speed (1 until set up or fixed).
/// </summary>
public class SpeedMultiplierController
{
    public enum SpeedMultiplierSet
    {
        /// <summary>
        /// 1 to 4 in steps of 0.25.
        /// </summary>
        OneToFour
    }

    private readonly bool applyOnChange;
    private float[] speeds = { 1f };
    private float speed = 1f;
    private float fixedSpeed;
    private bool isFixed;
    private Action<float, float, bool> listeners;

    public SpeedMultiplierController(bool applyOnChange = false)
    {
        this.applyOnChange = applyOnChange;
    }

    /// <summary>
    /// The speed in effect: the fixed one while fixed.
    /// </summary>
    public float Speed
    {
        get
        {
            return isFixed ? fixedSpeed : speed;
        }
    }

    public void RegisterListener(Action<float, float, bool> listener)
    {
        listeners += listener;
    }

    public void UnRegisterListener(Action<float, float, bool> listener)
    {
        listeners -= listener;
    }

    /// <summary>
    /// Starts at the speed of the set nearest to current.
    /// </summary>
    public void SetUp(SpeedMultiplierSet set, float current)
    {
        speeds = new float[13];
        for (int i = 0; i < speeds.Length; i++)
        {
            speeds[i] = 1f + i * 0.25f;
        }
        float old = Speed;
        speed = speeds[NearestIndex(current)];
        Changed(old);
    }

    public void SpeedUp()
    {
        Step(1);
    }

    public void SpeedDown()
    {
        Step(-1);
    }

    public void FixSpeed(float speed)
    {
        float old = Speed;
        fixedSpeed = speed;
        isFixed = true;
        Changed(old);
    }

    /// <summary>
    /// Back to the speed chosen before the fix.
    /// </summary>
    public void UnfixSpeed()
    {
        float old = Speed;
        isFixed = false;
        Changed(old);
    }

    public void Apply()
    {
        TheGame.Speed_Multiplier = Speed;
    }

    private void Step(int direction)
    {
        int index = NearestIndex(speed) + direction;
        if (isFixed || index < 0 || index >= speeds.Length)
        {
            return;
        }
        float old = Speed;
        speed = speeds[index];
        Changed(old);
    }

    private int NearestIndex(float value)
    {
        int nearest = 0;
        for (int i = 1; i < speeds.Length; i++)
        {
            if (Math.Abs(speeds[i] - value) < Math.Abs(speeds[nearest] - value))
            {
                nearest = i;
            }
        }
        return nearest;
    }

    private void Changed(float old)
    {
        if (applyOnChange)
        {
            Apply();
        }
        if (listeners != null)
        {
            listeners(old, Speed, isFixed);
        }
    }
}
