/// <summary>
/// Single-method contract for objects that apply their pending changes when Apply is called.
/// </summary>
public interface IUpdatable
{
    void Apply();
}
