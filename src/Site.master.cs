using System.Web.UI;

/// <summary>
/// The master page of the application's screens; PanelHeader is the title bar text.
/// </summary>
public partial class SaralTDS : MasterPage
{
    public string PanelHeader
    {
        get { return (string)ViewState["PanelHeader"] ?? string.Empty; }
        set { ViewState["PanelHeader"] = value; }
    }
}
