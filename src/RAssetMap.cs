/// <summary>
/// Map of the module's resource assets, registered at start-up.
/// </summary>
public class RAssetMap : IManager
{
}
