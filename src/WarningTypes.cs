/// <summary>
/// The warnings that the warning panel can show.
/// </summary>
public enum WarningTypes
{
    NoInternet
}
