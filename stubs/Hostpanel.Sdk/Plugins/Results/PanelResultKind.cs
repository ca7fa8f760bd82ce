// Stands in for the host's SDK (Hostpanel.Sdk), which can't be had here.

namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>How a job ended.</summary>
public enum PanelResultKind
{
    Done,
    AlreadyDone,
    NotFound,
    Refused,
    Created,
    AlreadyExists,
    Issued,
    Read,
    Page,
}
