using Android.App;
using Android.Content;
using PushSharp.Client;

namespace ClientApp
{
    /// <summary>
    /// Registers this device for push messages under _buildId, which LoginActivity sets before it
    /// starts the service.
    /// </summary>
    public class RegistrationIntentService : IntentService
    {
        public static string _buildId;

        protected override void OnHandleIntent(Intent intent)
        {
            PushClient.Register(this, _buildId);
        }
    }
}
