/// <summary>
/// Status source that is polled for readiness, read as an untyped object and refreshed.
/// </summary>
internal interface IStatusSource
{
    bool IsReady();
    object GetValue();
    void Refresh();
}
