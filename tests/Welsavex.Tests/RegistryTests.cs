using Xunit;

namespace Welsavex.Tests
{
    public class RegistryTests
    {
        /// <summary>
        /// The XMP name and value options are named by hidden strings that no user can give, so
        /// even an existing source stops at the check of the required options.
        /// </summary>
        [Fact]
        public void Stops_at_the_required_options_check()
        {
            string pdf = Suite.MakePdf(Suite.NewFolder(), "doc.pdf", null, "one");
            Assert.Equal(1, Suite.Run("Registry", "Registry.exe", out string output, "-SOURCEPATH=" + pdf, "-VERBOSE"));
            Assert.Contains("You have to specify the source path SOURCEPATH ERROR_SOURCE_PATH", output);
        }
    }
}
