/*
 * Holds one shared PropertyChangedEventArgs per property name, so models raising these
 * notifications reuse one object instead of allocating one per change. Each string must match its
 * property name exactly for bindings to update.
 */
using System.ComponentModel;

namespace modernFVC.ViewModels.m01
{
    /// <summary>
    /// Cached change notifications of the m01 models (fvc3.AISettingsM01).
    /// </summary>
    internal static class Property
    {
        public static readonly PropertyChangedEventArgs LowerLimit = new PropertyChangedEventArgs("LowerLimit");
        public static readonly PropertyChangedEventArgs LowerLimitSetting = new PropertyChangedEventArgs("LowerLimitSetting");
        public static readonly PropertyChangedEventArgs UpperLimit = new PropertyChangedEventArgs("UpperLimit");
        public static readonly PropertyChangedEventArgs UpperLimitSetting = new PropertyChangedEventArgs("UpperLimitSetting");
    }
}
