namespace Lorvinor.IsLicense
{
    /// <summary>
    /// The result of IsLicenseMain.CheckLicense.
    /// </summary>
    public enum LicenseState
    {
        Valid,
        NotValid,
        Evaluation,
        Expired
    }
}
