/*
 * Read-only view of one driver package entry parsed from pnputil's driver listing, one string per
 * field.
 */
namespace KillerDCHUUninstaller.PnpUtil
{
    public interface IDriver
    {
        string PublishedName { get; }
        string OriginalName { get; }
        string ProviderName { get; }
        string ClassName { get; }
        string ClassGuid { get; }
        string DriverVersion { get; }
        string SignerName { get; }
    }     
}
