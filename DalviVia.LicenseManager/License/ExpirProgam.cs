namespace DalviVia.LicenseManager.License
{
    /// <summary>
    /// Evaluetion variants
    /// </summary>
    public enum ExpirProgam { Expiried, AlmostExpiried,NotExpiried }
}
