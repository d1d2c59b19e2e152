namespace Charts
{
    /// <summary>
    /// Enumeration: Shadow Style
    /// </summary>
    public enum ShadowStyle
    {
        /// <summary>
        /// NoShadow is member 0, so it is the value of an unset field.
        /// </summary>
        NoShadow,
        UniformShadow,       
        GradualShadow,
    }
}
