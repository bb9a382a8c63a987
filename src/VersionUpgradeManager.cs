/// <summary>
/// Version upgrade state, registered at start-up.
/// </summary>
public class VersionUpgradeManager : IManager
{
}
