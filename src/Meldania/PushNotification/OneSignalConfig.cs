/*
 * Holds the OneSignal app id and Google project number that OneSignalService reads through engine
 * config.
 */
namespace Meldania.PushNotification
{
    [Meldania.Engine.Config]
    public class OneSignalConfig
    {
        public string oneSigAppId;
        public string googleProjNumber;
    }
}
