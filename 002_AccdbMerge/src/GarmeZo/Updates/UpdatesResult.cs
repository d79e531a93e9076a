/*
 * Freely settable holder of texts and links for version, release date, what's new, download and
 * what's-new page, plus a flag for showing that free upgrades expired.
 */
namespace GarmeZo.Updates;


public class UpdatesResult
{
    private string _versionText;
    private string _releaseDateText;
    private string _whatsNew;
    private string _downloadLink;
    private string _whatsNewLink;
    private bool _showFreeUpgradesExpired;

    public string VersionText { get; set; }
    public string ReleaseDateText { get; set; }
    public string WhatsNew { get; set; }
    public string DownloadLink { get; set; }
    public string WhatsNewLink { get; set; }
    public bool ShowFreeUpgradesExpired { get; set; }
}
