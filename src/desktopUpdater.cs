/// <summary>
/// Implements IUpdater while declaring no members of its own.
/// </summary>
public class DesktopUpdater : IUpdater {

}
