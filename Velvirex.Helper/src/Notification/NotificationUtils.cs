using Velvirex.Dictionary.Constant;

namespace Velvirex.Helper.Notification
{
    /// <summary>
    /// The user's switches for phone notifications on the PC ("True"/"False" under the PC
    /// manager's registry key); both are on until the user turns them off.
    /// </summary>
    public static class NotificationUtils
    {
        public static bool GetNotificationSwitch()
        {
            return !"False".Equals(RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_NOTIFICATION_SWITCH, "True"));
        }

        public static bool GetNotificationSoundSwitch()
        {
            return !"False".Equals(RegistryUtil.Read(RegistryConstant.REGISTRY_APP_DATA, RegistryConstant.REGISTRY_APP_DATA_NOTIFICATION_SOUND_SWITCH, "True"));
        }
    }
}
