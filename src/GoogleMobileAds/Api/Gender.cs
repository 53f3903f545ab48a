namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the Gender CharacterDesignations
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
