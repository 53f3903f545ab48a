namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Banner add location on the screen
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom,
    }
}
