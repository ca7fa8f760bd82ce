/*
 * Tests the pure rules with no panel running. These cover the name, email and text checks,
 * reference parsing, megabyte conversion and how each HTTP refusal status maps to a reason for the
 * resource refused. They also cover reading an organisation from the wire and building a query
 * string. Each theory pairs an input with its expected outcome, and several add a fixed case, such
 * as an over-long value, that must fail in every row.
 */
using System.Net;
using Hostpanel.Sdk.Plugins.Enums;
using Renrelia.Hostpanel.Plugins.Enhance.Application;
using Renrelia.Hostpanel.Plugins.Enhance.Domain;
using Renrelia.Hostpanel.Plugins.Enhance.Domain.Exceptions;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.Enhance.Infrastructure.Dtos;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.Enhance.Tests;

/// <summary>
/// The rules of src/Domain, the refusal mapping and the wire reading that the jobs rest on.
/// </summary>
public sealed class RuleTests
{
    [Theory]
    [InlineData("user.name-1_A", true)]
    [InlineData("", false)]
    [InlineData("ab/c", false)]
    [InlineData("jürgen", false)]
    public void Usernames_are_ascii_letters_digits_and_a_few_marks(string username, bool valid)
    {
        Assert.Equal(valid, EnhanceUsernames.IsValid(username));
        // Whatever the row, 65 characters is too long.
        Assert.False(EnhanceUsernames.IsValid(new string('a', 65)));
    }

    [Theory]
    [InlineData("xn--bcher-kva.example.com", true)]
    [InlineData("localhost", false)]
    [InlineData("example.com.", false)]
    [InlineData("-example.com", false)]
    [InlineData("bücher.example", false)]
    public void Domains_are_dotted_labels_of_letters_digits_and_inner_hyphens(string domain, bool valid)
    {
        // An xn-- label in ASCII passes, while a label with a non-ASCII letter fails, as do a
        // dotless name, a trailing dot and a leading hyphen.
        Assert.Equal(valid, EnhanceDomains.IsValid(domain));
        // A 64-character label is over the limit even though the whole name is short.
        Assert.False(EnhanceDomains.IsValid(new string('a', 64) + ".com"));
    }

    [Theory]
    [InlineData("a.b+c@example.com", true)]
    [InlineData("a@b@example.com", false)]
    [InlineData("@example.com", false)]
    [InlineData("a b@example.com", false)]
    [InlineData("ab@example", false)]
    public void Emails_are_one_local_part_at_a_valid_domain(string email, bool valid)
    {
        // Sixty-five characters before the @ is too long for the local part.
        Assert.Equal(valid, EnhanceEmails.IsValid(email));
        Assert.False(EnhanceEmails.IsValid(new string('a', 65) + "@example.com"));
    }

    [Theory]
    [InlineData("plain text \U0001F600", 20, true)]
    [InlineData("   ", 20, false)]
    [InlineData("toolong", 6, false)]
    [InlineData("line\nbreak", 20, false)]
    [InlineData("non\uFFFEcharacter", 20, false)]
    public void Sendable_text_is_bounded_and_free_of_controls_and_broken_characters(string value, int max, bool sendable)
    {
        // The emoji is a surrogate pair and passes. Whitespace only, seven characters against a
        // maximum of 6, a line break and U+FFFE each fail.
        Assert.Equal(sendable, EnhanceText.IsSendable(value, max));
        // Lone surrogates are written here, since a test's inline data cannot carry them whole.
        Assert.False(EnhanceText.IsSendable("lone \uD800 surrogate", 20));
        Assert.False(EnhanceText.IsSendable("trailing \uD800", 20));
    }

    [Theory]
    [InlineData("5fd360c1-71f7-42a7-9215-51800919da7d", true)]
    [InlineData("{5fd360c1-71f7-42a7-9215-51800919da7d}", false)]
    [InlineData("00000000-0000-0000-0000-000000000000", false)]
    [InlineData(null, false)]
    public void References_are_unbraced_non_empty_ids_and_read_back_as_written(string? reference, bool names)
    {
        Assert.Equal(names, EnhanceReference.TryParse(reference, out var id));
        // A parsed reference formats back to exactly the text written, and a refused one leaves
        // the id as Guid.Empty.
        Assert.Equal(names ? reference : Guid.Empty.ToString(), EnhanceReference.Format(id));
    }

    [Theory]
    [InlineData(500L, 524_288_000L)]
    [InlineData(0L, 0L)]
    [InlineData(null, null)]
    [InlineData(-1L, null)]
    [InlineData(long.MaxValue / 1_048_576 + 1, null)]
    public void Megabytes_become_bytes_and_no_limit_stays_none(long? megabytes, long? bytes) =>
        Assert.Equal(bytes, EnhanceMegabytes.ToBytes(megabytes));

    [Theory]
    [InlineData(HttpStatusCode.Forbidden, PanelRefusalReason.NoAction, PanelRefusalReason.NoAction, PanelRefusalReason.NoAction, PanelRefusalReason.NoAction, PanelRefusalReason.NoAction)]
    [InlineData(HttpStatusCode.BadRequest, PanelRefusalReason.FixConfiguration, PanelRefusalReason.RetryDifferentParameters, PanelRefusalReason.FixPlan, PanelRefusalReason.UnknownEntity, PanelRefusalReason.FixDomain)]
    [InlineData(HttpStatusCode.NotFound, PanelRefusalReason.NotAvailable, PanelRefusalReason.NotAvailable, PanelRefusalReason.UnknownEntity, PanelRefusalReason.UnknownEntity, PanelRefusalReason.NotAvailable)]
    [InlineData(HttpStatusCode.Conflict, PanelRefusalReason.NotAvailable, PanelRefusalReason.NotAvailable, PanelRefusalReason.NotAvailable, PanelRefusalReason.NotAvailable, PanelRefusalReason.NotAvailable)]
    public void Refusals_map_each_status_for_the_resource_refused(
        HttpStatusCode status,
        PanelRefusalReason customer,
        PanelRefusalReason login,
        PanelRefusalReason subscription,
        PanelRefusalReason planChange,
        PanelRefusalReason website)
    {
        // A 403 is NoAction and a 409 is NotAvailable whatever was refused; only 400 and 404
        // depend on the resource. ForPasswordChange is held to the login column, so it must map
        // every status as ForLogin does.
        Assert.Equal(
            (customer, login, login, subscription, planChange, website),
            (EnhanceRefusals.ForCustomer(status), EnhanceRefusals.ForLogin(status),
                EnhanceRefusals.ForPasswordChange(status), EnhanceRefusals.ForSubscription(status),
                EnhanceRefusals.ForPlanChange(status), EnhanceRefusals.ForWebsite(status)));
        // ForOther has no column of its own: a 403 is NoAction and every other status here is
        // NotAvailable.
        Assert.Equal(status == HttpStatusCode.Forbidden ? PanelRefusalReason.NoAction : PanelRefusalReason.NotAvailable,
            EnhanceRefusals.ForOther(status));
    }

    [Theory]
    [InlineData("active", false)]
    [InlineData("suspended", true)]
    [InlineData("deleted", null)]
    public void Organisations_read_as_customers_suspended_by_their_status_and_deleted_as_none(string status, bool? suspended)
    {
        var wire = new EnhanceOrgWire { Id = Guid.NewGuid(), Name = "alice", Status = status, OwnerId = Guid.NewGuid() };

        var customer = EnhanceWireMapper.ToCustomer(wire);

        // A status of active or suspended sets IsSuspended, while deleted gives no customer at
        // all, so its owner reads as null too.
        Assert.Equal(suspended, customer?.IsSuspended);
        Assert.Equal(suspended is null ? null : wire.OwnerId, customer?.OwnerId);
        // Status matching is exact: a capitalised Active is not read as active but throws
        // EnhanceProtocolException.
        Assert.Throws<EnhanceProtocolException>(() => EnhanceWireMapper.ToCustomer(wire with { Status = "Active" }));
    }

    [Fact]
    public void Query_values_are_percent_encoded_after_the_route() =>
        Assert.Equal("orgs?search=a%20b%26c&limit=1", EnhanceRoutes.WithQuery("orgs", ("search", "a b&c"), ("limit", "1")));
}
