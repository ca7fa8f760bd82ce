namespace Renrelia.Hostpanel.Plugins.Enhance.Domain;

/// <summary>
/// The upper bounds Enhance imposes, published as constants so every check
/// asserts against ONE value instead of restating it. They are validation limits,
/// not security boundaries.
/// </summary>
public static class EnhanceLimits
{
    /// <summary>The <c>username</c> bound: 2..64 characters.</summary>
    public const int UsernameMaxLength = 64;

    /// <summary>
    /// The whole <c>domain</c>'s bound; checked against the domain EXACTLY as the
    /// customer typed it.
    /// </summary>
    public const int DomainMaxLength = 253;

    /// <summary>Each dot-separated label's bound: 1..63.</summary>
    public const int DomainLabelMaxLength = 63;

    /// <summary>The <c>email</c> bound: &lt;local&gt;"@"&lt;domain&gt;, 1..254.</summary>
    public const int EmailMaxLength = 254;

    /// <summary>The part before "@": 1..64.</summary>
    public const int EmailLocalPartMaxLength = 64;

    /// <summary>The <c>password</c> bound: 1..256.</summary>
    public const int PasswordMaxLength = 256;

    /// <summary>The plan <c>name</c> bound: 1..128.</summary>
    public const int PlanNameMaxLength = 128;

    /// <summary>
    /// The <c>displayName</c> bound: 1..128.
    /// </summary>
    public const int DisplayNameMaxLength = 128;

    /// <summary>
    /// The bound on a token, 4096.
    /// </summary>
    public const int TokenMaxLength = 4096;

    /// <summary>
    /// The number of accounts one page of the account listing holds.
    /// </summary>
    public const int AccountsPerPage = 25;
}
