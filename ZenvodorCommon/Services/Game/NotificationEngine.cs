using System;
using Android.App;
using Gcm.Client;
using Zenvodor.Common.Services.Game.Notifications;

namespace Zenvodor.Common.Services.Game
{
    /// <summary>
    /// Push notifications through the phone's push service. The registration id is the channel
    /// the server sends to; while this engine is NotificationsContext.Engine, the app's push
    /// service hands it registrations, messages and errors.
    /// </summary>
    public class NotificationEngine
    {
        public event Action<string> ChannelUriLoaded;
        public event Action<string> ChannelUriError;
        public event Action<string> ToastReceived;

        /// <summary>
        /// The channel name is kept by the server side; the phone's push service needs none.
        /// </summary>
        public NotificationEngine(string channelName)
        {
        }

        public void LoadPushChannel()
        {
            try
            {
                NotificationsContext.Engine = this;
                GcmClient.CheckDevice(Application.Context);
                GcmClient.CheckManifest(Application.Context);

                string registrationId = GcmClient.GetRegistrationId(Application.Context);
                if (string.IsNullOrEmpty(registrationId))
                    GcmClient.Register(Application.Context, NotificationsContext.SenderIds);
                else
                    this.ServiceRegistred(registrationId);
            }
            catch (Exception e)
            {
                this.ServiceError(e.Message);
            }
        }

        public void DisableNotificationsIfActive()
        {
            if (GcmClient.IsRegistered(Application.Context))
                GcmClient.UnRegister(Application.Context);
            NotificationsContext.Engine = null;
        }

        public void ServiceRegistred(string registrationId)
        {
            if (this.ChannelUriLoaded != null)
                this.ChannelUriLoaded(registrationId);
        }

        public void ServiceUnegistred(string registrationId)
        {
        }

        public void ServiceReceivedMessage(string message)
        {
            if (this.ToastReceived != null)
                this.ToastReceived(message);
        }

        public void ServiceError(string errorId)
        {
            if (this.ChannelUriError != null)
                this.ChannelUriError(errorId);
        }
    }
}
