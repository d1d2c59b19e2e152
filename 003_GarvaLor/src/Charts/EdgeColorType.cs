namespace Charts
{
    /// <summary>
    /// Enumeration: The kind of color to draw the edges of the pie slices.
    /// </summary>
    public enum EdgeColorType
    {
        /// <summary>
        /// NoEdge is member 0, so an unset field draws no edge.
        /// </summary>
        NoEdge, 
        SystemColor,
        SurfaceColor, 
        DarkerThanSurface, 
        DarkerDarkerThanSurface, 
        LighterThanSurface, 
        LighterLighterThanSurface, 
        Contrast, 
        EnhancedContrast,
        FullContrast,
    }
}
