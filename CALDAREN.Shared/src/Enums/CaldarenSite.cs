namespace CALDAREN.Shared.Enums
{
    public enum CaldarenSite
    {
        /// <summary>
        /// Numbered 0 to 4 in this order; adding a member in between shifts later values.
        /// </summary>
        Asia, Eu, Usa, Wealth, Recommends
    }
}
