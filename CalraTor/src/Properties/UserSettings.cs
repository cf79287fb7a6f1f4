/*
 * Exposes the user-scoped GlobalAutoRunEnabled flag, which reads false until set, through one
 * shared instance wrapped by Synchronized so that access from several threads is serialized;
 * values go through the ApplicationSettingsBase indexer.
 */
namespace CalraTor.Properties;

using System.Configuration;

internal sealed partial class UserSettings : ApplicationSettingsBase
{
    private static readonly UserSettings defaultInstance = (UserSettings)Synchronized(new UserSettings());

    public static UserSettings Default
    {
        get
        {
            return defaultInstance;
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool GlobalAutoRunEnabled
    {
        get
        {
            return (bool)this["GlobalAutoRunEnabled"];
        }
        set
        {
            this["GlobalAutoRunEnabled"] = value;
        }
    }
}
