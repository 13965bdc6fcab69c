/// <summary>
/// Requires each implementer to provide one parameterless method, OnPool, that returns nothing.
/// </summary>
public interface IPoolable
{
    void OnPool();
}
