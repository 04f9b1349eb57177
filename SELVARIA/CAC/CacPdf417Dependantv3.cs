namespace SELVARIA.CAC
{
    /// <summary>
    /// An example of usage as CAC PDF417 dependent specialized parser
    /// </summary>
    [CACPDF417Parser("Common Access Card v3", Priority = 1, Guid = "{B9BFDBC7-A326-4D86-AF47-F553DD6DA14E}")]
    public class CacPdf417Dependantv3 : DependantBaseCacPaser
    {
        public CacPdf417Dependantv3()
            : base("3")
        {
        }
    }
}
