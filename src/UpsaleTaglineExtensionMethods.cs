/// <summary>
/// Wraps a tagline as a Parameters object holding its integer value under TAGLINE.
/// </summary>
public static class UpsaleTaglineExtensionMethods
{
    public static Parameters GetParams(this UpsaleTagline tagline)
    {
        Parameters parameters = new Parameters();
        parameters.AddInt("TAGLINE", (int)tagline);
        return parameters;
    }
}
