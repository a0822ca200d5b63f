/// <summary>
/// Mutable run settings: the walkthrough mode, and how many steps an auto walkthrough plays.
/// </summary>
public class StartupData
{
    public WalkthroughType WalkthroughType { get; set; }
    public int ShowSteps { get; set; }

    public StartupData() { }

    public StartupData(WalkthroughType walkthroughType, int showSteps = 0)
    {
        WalkthroughType = walkthroughType;
        ShowSteps = showSteps;
    }
}
