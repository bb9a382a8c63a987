/// <summary>
/// Marks a class that ManagerCenter can hold.
/// </summary>
public interface IManager
{
}
