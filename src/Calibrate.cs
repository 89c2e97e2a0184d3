/// <summary>
/// Timing calibration: the device's output delay, measured in beat periods so that it scales with
/// the song's tempo. MidiConvert turns it into TheGame.SystemDelay for the loaded song.
/// </summary>
public static class Calibrate
{
    public static float SystemDelayPeriodMultiplier;
}
