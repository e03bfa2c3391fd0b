/*
 * Checks the sex, string, DBNull, nullable and exception helper extensions against fixed inputs,
 * including how they handle null.
 */
namespace Velvirex.SyncSide.Tests;

public class ExtensionsTests
{
    [Fact]
    public void ConversionHelpers_FollowTheirRules()
    {
        Assert.Equal("Male", "M".ConvertSLSexToGender());
        Assert.Equal("Female", "f".ConvertSLSexToGender());
        Assert.Equal("Unknown", "U".ConvertSLSexToGender());
        Assert.Equal("Other", "Other".ConvertSLSexToGender());
        // A null code throws instead of mapping to Unknown as U does.
        Assert.Throws<NullReferenceException>(() => ((string)null).ConvertSLSexToGender());

        Assert.Equal("", ((object)null).ToStringFromObject());
        // Surrounding spaces are trimmed, so a padded empty JSON array counts as empty, while an
        // empty object is kept as written.
        Assert.Equal("", " [] ".ToStringFromObject());
        Assert.Equal("{}", "{}".ToStringFromObject());

        Assert.Null(DBNull.Value.DbNullToNull());
        Assert.Equal(5, 5.DbNullToNull());
        Assert.Same(DBNull.Value, ((object)null).NullToDbNull());

        Assert.Equal(7, ((int?)null).DefaultIfNull(7));
        Assert.Equal(3, ((int?)3).DefaultIfNull(7));

        var innermost = new InvalidOperationException("c");
        Assert.Same(innermost, new Exception("a", new Exception("b", innermost)).GetInnerException());
        // With no inner exception, the exception itself is returned.
        Assert.Same(innermost, innermost.GetInnerException());
    }
}
