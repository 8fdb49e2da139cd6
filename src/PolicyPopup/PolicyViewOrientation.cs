namespace PolicyPopup
{
    /// <summary>
    /// Which pair of windows PolicyView uses: the landscape or the portrait one.
    /// </summary>
    public enum PolicyViewOrientation
    {
        Landscape,
        Portrait,
    }
}
