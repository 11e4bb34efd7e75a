/*
 * Runtime plugin settings; the module resolves them from a one-minute cache and forces
 * EnabledMtsPremium off outside the ru-RU culture.
 */
namespace Plugin.SailPlay.App.Interfaces
{
    public interface IPluginConfig
    {
        bool EnabledBonusWriteOff { get; set; }
        bool EnabledChequeProcessor { get; set; }
        bool EnabledMtsPremium { get; set; }
        bool IsEnabledExtendedLogging { get; set; }
        int PinCode { get; set; }
        string SailPlayServer { get; set; }
        int StoreDepartmentId { get; set; }
        int StoreDepartmentKey { get; set; }
        string UpdateServer { get; set; }
    }
}
