namespace Charts
{
    /// <summary>
    /// Enumeration: Charts Color Style.
    /// </summary>
    public enum ColorStyle
    {
        /// <summary>
        /// Custom is member 0, so it is the value of an unset field.
        /// </summary>
        Custom,
        Retro,
        Painter,
        Ramp,
        Fresh,
        KiloBytes,
        Commerce,
        Sutra,
    }
}
