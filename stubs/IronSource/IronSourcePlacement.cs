// Stand-in for ironSource's IronSourcePlacement: the placement an ad was shown for.
public class IronSourcePlacement
{
    private string placementName;

    public IronSourcePlacement(string placementName)
    {
        this.placementName = placementName;
    }

    public string getPlacementName()
    {
        return placementName;
    }
}
