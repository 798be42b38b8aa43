using Com._welnoza.ClientWeb.Utilities;
using Xunit;

/// <summary>The licence check refuses every code that is not the machine code encrypted with the stored key.</summary>
public class LicenseTests
{
    readonly LicenseHelper helper = new LicenseHelper();

    [Theory]
    [InlineData("", "", "")]                          // an unlicensed installation
    [InlineData("AAAA-BBBB", "not base64!", "key")]    // garbage code
    [InlineData("AAAA-BBBB", "AAAAAAAAAAAAAAAAAAAAAA==", "key")] // a block that decrypts to something else
    public void Refuses_what_is_not_a_licence_for_this_machine(string machine, string code, string key)
    {
        Assert.False(helper.CheckLicense(machine, code, key));
    }

    [Fact]
    public void Machine_code_is_stable_and_grouped()
    {
        string code = helper.getMNum();
        Assert.Equal(code, helper.getMNum());
        Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){7}$", code);
    }
}
